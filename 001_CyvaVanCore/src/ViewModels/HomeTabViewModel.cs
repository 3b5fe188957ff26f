/*
 * Backs the home tab. It shows the shared device pool's view models as tiles and offers a button
 * list that starts with the alert reset tile. Every item from the service's Data stream is
 * forwarded to the pool. The subscription is made in the constructor and released in Cleanup, so
 * Cleanup must run to stop the forwarding. The constructor also hooks a protocol check object to
 * the same services and pool.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using CyvaVan.Common.DevicesDefinitions;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Core.Data;
using CyvaVan.Core.Services;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.ProDevices;
using GalaSoft.MvvmLight;

namespace CyvaVan.Core.ViewModels
{
    public class HomeTabViewModel : ViewModelBase
    {
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private readonly DeviceViewModelsPool devicesPool;
        private readonly AlertStateService alertService;
        private readonly IAppCommonServices appCommonServices;

        private readonly ObservableCollection<object> buttonsCollection = new ObservableCollection<object>();

        private IDisposable processDataSubscription;
        private readonly ProDeviceProtocolCheck proDeviceProtocolCheck = new ProDeviceProtocolCheck();

        public HomeTabViewModel(IAppCommonServices appCommonServices, DeviceViewModelsPool pool, AlertStateService service)
        {
            this.devicesPool = pool;
            this.alertService = service;
            this.appCommonServices = appCommonServices;

            buttonsCollection.Add(alertService.ResetAlertStateTile);
            // From this point each data item the service emits reaches the pool, even before any
            // view binds to Tiles.
            processDataSubscription = appCommonServices.DataService.Data.Subscribe(ProcessData);
            proDeviceProtocolCheck.Subscribe(appCommonServices, devicesPool);
        }

        public ObservableCollection<DeviceViewModelBase> Tiles
        {
            get { return this.devicesPool.Devices; }
        }

        public ObservableCollection<object> Buttons
        {
            get { return this.buttonsCollection; }
        }

        public override void Cleanup()
        {
            if (processDataSubscription != null)
            {
                processDataSubscription.Dispose();
            }
            base.Cleanup();
        }

        /// <summary>
        /// Runs on whichever thread the Data observable delivers on and only hands the item to the
        /// pool for processing.
        /// </summary>
        private void ProcessData(DeviceCommunicationData data)
        {
            this.devicesPool.ProcessServiceData(data);
        }
    }
}
