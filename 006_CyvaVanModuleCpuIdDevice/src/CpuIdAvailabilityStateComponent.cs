/*
 * Tracks whether the remote sensor source is reachable as a three-step state and reports each
 * change through one registered callback, tagged with the provider's tag. Visit outcomes drive the
 * state. A failed visit drops it to NotAvailable. A successful visit moves NotAvailable to
 * Available, and a later success while the provider reports alive moves Available to
 * ConnectionEstablished. After a failure, reaching ConnectionEstablished therefore takes at least
 * two successful visits.
 */
using System;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.Common;

namespace CyvaVan.Module.CpuIdDevice
{
    public class CpuIdAvailabilityStateComponent : CpuIdRemoteComponent, IRemoteAvailabilityStateComponent
    {
        private Action<string, RemoteAvailabilityState> availabilityStateChangedCallback;
        private RemoteAvailabilityState availabilityState;

        public RemoteAvailabilityState AvailabilityState
        {
            get { return availabilityState; }
            set
            {
                // The callback fires only on a real change, so repeated failures while already
                // NotAvailable raise nothing.
                if (availabilityState != value)
                {
                    availabilityState = value;
                    RaiseAvailabilityStateChanged(availabilityState);
                }
            }
        }

        protected override void OnVisitSuccess()
        {
            // The base call runs first so the failure counter is reset before the state changes.
            base.OnVisitSuccess();

            if (AvailabilityState == RemoteAvailabilityState.NotAvailable)
            {
                AvailabilityState = RemoteAvailabilityState.Available;
            }
            else if (AvailabilityState == RemoteAvailabilityState.Available && CpuIdRemoteProvider.IsAlive)
            {
                AvailabilityState = RemoteAvailabilityState.ConnectionEstablished;
            }
        }

        protected override void OnVisitFailure()
        {
            base.OnVisitFailure();

            AvailabilityState = RemoteAvailabilityState.NotAvailable;
        }

        public void RegisterAvailabilityStateChangedCallback(Action<string, RemoteAvailabilityState> callback)
        {
            // Only one callback is held, and registering again replaces the previous one.
            availabilityStateChangedCallback = callback;
        }

        private void RaiseAvailabilityStateChanged(RemoteAvailabilityState state)
        {
            if (availabilityStateChangedCallback != null)
            {
                availabilityStateChangedCallback(CpuIdRemoteProvider.Tag, state);
            }
        }
    }
}
