using System;

namespace CyvaVan.Common.Shared.Communication
{
    /// <summary>
    /// Reachability of a helper process; NotAvailable is the default, so a first success reports
    /// Available and a later one ConnectionEstablished.
    /// </summary>
    public enum RemoteAvailabilityState
    {
        NotAvailable,
        Available,
        ConnectionEstablished
    }

    /// <summary>
    /// A component that reports changes of its helper's reachability to one callback, with the
    /// helper's tag as the first argument.
    /// </summary>
    public interface IRemoteAvailabilityStateComponent
    {
        void RegisterAvailabilityStateChangedCallback(Action<string, RemoteAvailabilityState> callback);
    }
}
