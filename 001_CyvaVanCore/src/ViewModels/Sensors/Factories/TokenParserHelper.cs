/*
 * Chooses the path token parser for a device type, as an extension method on DeviceType. Each
 * listed type maps to the static Instance of its parser class. AsetekCooler and AsetekCoolerV2
 * share one parser, and PlatinumCooler and CujoCooler share another.
 */
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.AsetekCooler;
using CyvaVan.Common.Shared.DataSerialization.Coolit;
using CyvaVan.Common.Shared.DataSerialization.CpuId;
using CyvaVan.Common.Shared.DataSerialization.Flextronics;
using CyvaVan.Common.Shared.DataSerialization.PlatinumDevices;
using CyvaVan.Common.Shared.DataSerialization.PowerSupplyUnit;
using CyvaVan.Common.Shared.DataSerialization.Ixsavo;
using CyvaVan.Common.DevicesDefinitions.Common;
using DeviceType = CyvaVan.Common.DevicesDefinitions.Common.DeviceType;

namespace CyvaVan.Core.ViewModels.Sensors.Factories
{
    public static class TokenParserHelper
    {
        public static BaseDevicePathTokenParser GetParser(this DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.AsetekCooler:
                case DeviceType.AsetekCoolerV2:
                    return AsetekCoolerPathTokenParser.Instance;
                case DeviceType.Coolit:
                    return CoolitPathTokenParser.Instance;
                case DeviceType.CpuId:
                    return CpuIdDevicePathTokenParser.Instance;
                case DeviceType.FlextronicsPSU:
                    return FlextronicsPathTokenParser.Instance;
                case DeviceType.PowerSupply:
                    return PowerSupplyUnitPathTokenParser.Instance;
                case DeviceType.IxsavoPSU:
                    return IxsavoPsuPathTokenParser.Instance;
                case DeviceType.PlatinumCooler:
                case DeviceType.CujoCooler:
                    return PlatinumDevicePathTokenParser.Instance;
                // Any other type, for example Dram or Barbuda, gets null, so callers must check
                // for null before using the parser.
                default:
                    return null;
            }
        }
    }
}
