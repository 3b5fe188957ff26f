/*
 * Passes one device data array to several visitors in turn, in the order they were given to the
 * constructor, and also exposes the settings it was built with.
 */
using System.Collections.Generic;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings.CachedSettings;

namespace CyvaVan.Service.Common.Components
{
    public class CompositeSensorVisitor : List<ISensorVisitor>, ISensorVisitor
    {
        private readonly ISensorVisitor[] sensorVisitors;

        public IReadableSettings Settings { get; private set; }

        public CompositeSensorVisitor(IReadableSettings settings, params ISensorVisitor[] sensorVisitors)
        {
            this.sensorVisitors = sensorVisitors;
            Settings = settings;
        }

        /// <summary>
        /// Reads only the array given to the constructor, so visitors added through the inherited
        /// List methods are not called.
        /// </summary>
        public void Visit(DeviceCommunicationData[] communicationData)
        {
            for (var index = 0; index < sensorVisitors.Length; index++)
            {
                sensorVisitors[index].Visit(communicationData);
            }
        }
    }
}
