/*
 * Sends a query for client-specific device data on each Accept and passes the reply to the
 * visitor, waiting at most 500 ms for it. The constructor subscribes to the provider's data
 * stream, and every emission replaces a cached copy of the array. If no emission arrives before
 * the timeout, the visitor gets the cached array from the most recent earlier emission instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;

namespace CyvaVan.Service.Common.Components
{
    public class ClientSpecificDevicesComponent : IClientSpecificDevicesComponent
    {
        private readonly ICommunicationProvider dataHandler;
        private static readonly TimeSpan RequestTimeout = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// Starts as an empty array, so a timeout before any data has arrived gives the visitor an
        /// empty array, not null; volatile because the subscription callback replaces it while
        /// Accept reads it.
        /// </summary>
        private volatile DeviceCommunicationData[] lastReceivedData = Enumerable.Empty<DeviceCommunicationData>().ToArray();

        public ClientSpecificDevicesComponent(ICommunicationProvider communication)
        {
            dataHandler = communication;

            dataHandler.ClientSpecificDevicesData.Subscribe(OnClientDataReceived);
        }

        public async Task Accept(ISensorVisitor visitor)
        {
            dataHandler.SendClientSpecificDevicesQuery();

            var clientData = await GetClientDataAsync();

            visitor.Visit(clientData);
        }

        private async Task<DeviceCommunicationData[]> GetClientDataAsync()
        {
            var results = await GetClientDataWithTimeoutAsync();
            // Null here means the 500 ms delay finished first.
            return results ?? lastReceivedData;
        }

        private async Task<DeviceCommunicationData[]> GetClientDataWithTimeoutAsync()
        {
            var clientDataTask = DoGetClientDataAsync();
            // Whichever task finishes first decides: the data task gives its array, the delay
            // gives null.
            var completedTask = await Task.WhenAny(clientDataTask, Task.Delay(RequestTimeout));

            return completedTask == clientDataTask ? await clientDataTask : null;
        }

        private async Task<DeviceCommunicationData[]> DoGetClientDataAsync()
        {
            var results = await dataHandler.ClientSpecificDevicesData.FirstAsync();
            return results;
        }

        private void OnClientDataReceived(DeviceCommunicationData[] data)
        {
            // A private copy keeps later changes to the sender's array out of the cache.
            var copyArr = new DeviceCommunicationData[data.Length];
            data.CopyTo(copyArr, 0);

            lastReceivedData = copyArr;
        }
    }
}
