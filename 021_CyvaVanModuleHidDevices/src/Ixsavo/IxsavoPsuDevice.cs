/*
 * Reads an Ixsavo power supply through three registers: its name, its fan speed and its output
 * current. Each reading is a separate register request made when ReadData runs. Settings are
 * refused by throwing.
 */
using System.Collections.Generic;
using CyvaVan.Common.DevicesDefinitions.Ixsavo;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DataSerialization.Ixsavo;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;

namespace CyvaVan.Module.HidDevices.Ixsavo
{
    /// <summary>
    /// An Ixsavo power supply: name, fan speed and output current; it takes no settings.
    /// </summary>
    public class IxsavoPsuDevice : HidDeviceBase
    {
        public IxsavoPsuDevice(DeviceInstance instance, IHidRegisters registers) : base(instance, registers)
        {
        }

        public override IEnumerable<DeviceCommunicationData> ReadData(IGroupsService groupsService)
        {
            // The factory ties each value to this instance and to the Ixsavo path token parser.
            var factory = new DeviceCommunicationDataFactory(Instance, IxsavoPsuPathTokenParser.Instance);
            // Each call asks the device three times, in this order. The floats are widened to
            // double for the data factory.
            return new[]
            {
                factory.CreateData(ReadText(IxsavoPsuSensorType.DeviceName), IxsavoPsuSensorType.DeviceName),
                factory.CreateData((double)ReadNumber(IxsavoPsuSensorType.FanRpm), IxsavoPsuSensorType.FanRpm),
                factory.CreateData((double)ReadNumber(IxsavoPsuSensorType.Current), IxsavoPsuSensorType.Current)
            };
        }

        public override void ProcessControlData(DeviceCommunicationData data)
        {
            // A setting aimed at this device makes HidDevicesComponent.ProcessControlData throw
            // this exception to its caller.
            throw new System.NotSupportedException("Ixsavo power supplies take no settings");
        }
    }
}
