/*
 * Collects device data handed out by the components it visits. Each Visit call appends its whole
 * array in arrival order. CollectedData returns a new array copy of everything gathered so far.
 * Settings is exposed for the visited components to read.
 */
using System.Collections.Generic;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings.CachedSettings;

namespace CyvaVan.Core.Services.Devices
{
    internal class DataAggregatorVisitor : ISensorVisitor
    {
        private readonly List<DeviceCommunicationData> dataCollection = new List<DeviceCommunicationData>();

        public DataAggregatorVisitor(IReadableSettings settings)
        {
            Settings = settings;
        }

        public IReadableSettings Settings { get; private set; }

        public DeviceCommunicationData[] CollectedData
        {
            // A new array is built on each read, so later Visit calls do not change an array
            // already returned.
            get { return dataCollection.ToArray(); }
        }

        public void Visit(DeviceCommunicationData[] communicationData)
        {
            dataCollection.AddRange(communicationData);
        }
    }
}
