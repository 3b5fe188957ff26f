/*
 * Answers the server's device data queries. Each request creates a visitor, lets the display
 * adapter component fill it, and sends the collected data back through the data service.
 */
using System;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Module.DisplayAdapter;

namespace CyvaVan.Core.Services.Devices
{
    public class DeviceMonitoringService
    {
        private readonly IServiceApi dataService;

        private readonly IDisplayAdapterComponent displayAdapterComponent;
        private readonly IAppCommonServices services;

        public DeviceMonitoringService(IAppCommonServices services, DisplayAdapterComponentFactory amdFactory)
        {
            dataService = services.DataService;
            displayAdapterComponent = amdFactory.CreateAmdDevice();
            // DeviceDataQueryRequests is a raw subject, so this handler runs on the SignalR
            // receive thread.
            dataService.DeviceDataQueryRequests.Subscribe(HandleDeviceDataQueryRequest);
            this.services = services;
        }

        private async void HandleDeviceDataQueryRequest(object arg)
        {
            // A new visitor per request keeps data from overlapping requests apart.
            var visitor = new DataAggregatorVisitor(services.AppSettings);
            await displayAdapterComponent.Accept(visitor);
            SendDataToService(visitor.CollectedData);
        }

        private void SendDataToService(DeviceCommunicationData[] data)
        {
            // The send task is not awaited, and while disconnected the data is dropped by
            // ClientInvoke.
            dataService.SendClientDeviceQueryData(data);
        }
    }
}
