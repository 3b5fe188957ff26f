/*
 * Turns a configurable fan setting into the messages sent to one of two controller families. Each
 * method builds a factory bound to the sensor's parent device and that family's path token parser.
 * It converts the stored fan mode once to a native value and once to a logical mode. It always
 * yields the mode message first, then a power byte only for Fixed or Max. Both methods are lazy
 * iterators, so nothing is built until the result is enumerated, and each enumeration creates a
 * new factory.
 */
using System.Collections.Generic;
using CyvaVan.Common.DevicesDefinitions.Zalvivo;
using CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit;
using CyvaVan.Common.Shared.DataSerialization.Flextronics;
using CyvaVan.Common.Shared.DataSerialization.PowerSupplyUnit;
using CyvaVan.Common.Shared.Settings;

namespace CyvaVan.Common.Shared.DevicesData
{
    public static class PSUCommunicationDataHelper
    {
        public static IEnumerable<DeviceCommunicationData> CreateFlextronicsFanCommunicationDataFromSettings(ConfigurableFanSetting settings)
        {
            var factory = new DeviceCommunicationDataFactory(settings.Sensor.ParentDevice, FlextronicsPathTokenParser.Instance);
            var nativeMode = settings.FanMode.ConvertToFlextronicsNativeFanMode();
            var fanMode = settings.FanMode.ConvertToFlextronicsFanMode();

            // The mode message always comes first, so a consumer that sends messages in order sets
            // the mode before any power value.
            yield return factory.CreateData(nativeMode, FlextronicsControllerType.FanMode);

            // Modes other than Fixed and Max stop after the mode message, so the device gets no
            // power byte.
            if(fanMode == FlextronicsFanModeType.Fixed)
            {
                // The percentage goes out as one byte as stored; for example, 40 is sent as 40.
                yield return factory.CreateData((byte)settings.Percentage, FlextronicsControllerType.FanPower);
            }
            else if(fanMode == FlextronicsFanModeType.Max)
            {
                // Max mode always sends 100, whatever the stored percentage.
                yield return factory.CreateData<byte>(100, FlextronicsControllerType.FanPower);
            }
        }

        public static IEnumerable<DeviceCommunicationData> CreatePowerSupplyUnitFanCommunicationDataFromSettings(ConfigurableFanSetting settings)
        {
            var factory = new DeviceCommunicationDataFactory(settings.Sensor.ParentDevice, PowerSupplyUnitPathTokenParser.Instance);
            var nativeMode = settings.FanMode.ConvertToPowerSupplyUnitNativeFanMode();
            var fanMode = settings.FanMode.ConvertToPowerSupplyUnitFanMode();

            yield return factory.CreateData(nativeMode, PowerSupplyUnitControllerType.FanMode);
            // As in the method above, only Fixed and Max add a second message, and any other mode
            // yields only the mode message.
            if(fanMode == PowerSupplyUnitFanModeType.Fixed)
            {
                yield return factory.CreateData((byte)settings.Percentage, PowerSupplyUnitControllerType.FanPower);
            }
            else if(fanMode == PowerSupplyUnitFanModeType.Max)
            {
                yield return factory.CreateData<byte>(100, PowerSupplyUnitControllerType.FanPower);
            }
        }
    }
}
