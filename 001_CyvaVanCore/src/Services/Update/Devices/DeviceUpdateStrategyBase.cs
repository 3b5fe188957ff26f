/*
 * Base for device firmware update strategies. It holds the device pool, a status callback, a
 * progress callback receiving an int and a cancellation token for derived classes. It also raises
 * FirmwareUpdateCompleted for one device at a time. Empty supplies a strategy whose Update
 * completes at once and whose Skip and Cancel do nothing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.ViewModels;

namespace CyvaVan.Core.Services.Update.Devices
{
    public abstract class DeviceUpdateStrategyBase
    {
        protected readonly DeviceViewModelsPool DevicesPool;

        protected readonly Action<DeviceUpdateStatus> DeviceUpdateStatusCallback;

        protected readonly Action<int> ProgressCallback;

        protected readonly CancellationToken CancellationToken;

        protected DeviceUpdateStrategyBase(DeviceViewModelsPool devicesPool, Action<DeviceUpdateStatus> deviceUpdateStatusCallback, Action<int> progressCallback, CancellationToken cancellationToken)
        {
            DeviceUpdateStatusCallback = deviceUpdateStatusCallback;
            ProgressCallback = progressCallback;
            DevicesPool = devicesPool;
            CancellationToken = cancellationToken;
        }

        /// <summary>
        /// Used only by the nested EmptyDeviceUpdateStrategy, which leaves the pool and callbacks
        /// null and the token at default(CancellationToken).
        /// </summary>
        private DeviceUpdateStrategyBase()
        {
        }

        /// <summary>
        /// A new instance is built on every read, so two reads are not reference-equal.
        /// </summary>
        public static DeviceUpdateStrategyBase Empty
        {
            get { return new EmptyDeviceUpdateStrategy(); }
        }

        public abstract Task Update(string path);

        public abstract void Skip();

        public abstract void Cancel();

        public event Action<DeviceViewModelBase> FirmwareUpdateCompleted;

        protected void OnFirmwareUpdateCompleted(DeviceViewModelBase device)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a NullReferenceException.
            var handle = FirmwareUpdateCompleted;
            if (handle != null)
            {
                handle(device);
            }
        }

        private class EmptyDeviceUpdateStrategy : DeviceUpdateStrategyBase
        {
            public override Task Update(string path)
            {
                // Completes at once and never touches the null callbacks or the pool.
                return CompletedTask.Empty;
            }

            public override void Skip()
            {
            }

            public override void Cancel()
            {
            }
        }
    }
}
