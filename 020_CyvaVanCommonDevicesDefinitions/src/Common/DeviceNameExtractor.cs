/*
 * Turns a device instance into display strings: a manufacturer name taken from the vendor id, and
 * a category name chosen from the DeviceType that DeviceTypeDetector returns for the instance.
 * Unrecognised vendors or types raise ArgumentException, while several recognised types yield an
 * empty string.
 */
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Common.DevicesDefinitions.Common
{
    public static class DeviceNameExtractor
    {
        /// <summary>
        /// Throws ArgumentException for any vendor id other than the Elmetec one.
        /// </summary>
        public static string GetManufacturerName(DeviceInstance instanceInfo)
        {
            // Matches only the exact string "1b1c"; an upper-case or null vid goes to the throw.
            switch (instanceInfo.DeviceTypeInfo.Vid)
            {
                case DeviceIdentity.Elmetec.Vid:
                    return "Elmetec";
                default:
                    throw new System.ArgumentException("Unknown vid");
            }
        }

        public static string GetDeviceTypeName(DeviceInstance instanceInfo)
        {
            DeviceType type = DeviceTypeDetector.GetDeviceType(instanceInfo);
            switch (type)
            {
                case DeviceType.PowerSupply:
                case DeviceType.FlextronicsPSU:
                case DeviceType.IxsavoPSU:
                    return "PSU";
                case DeviceType.AsetekCooler:
                case DeviceType.AsetekCoolerV2:
                case DeviceType.AsetekCoolerPro:
                case DeviceType.PlatinumCooler:
                case DeviceType.CujoCooler:
                    return "Liquid Cooler";
                case DeviceType.Coolit:
                    // For Coolit devices the category depends on the pid: five pids read as
                    // "Liquid Cooler", while others, such as CoolingNode or H80i, give an empty
                    // string.
                    switch (instanceInfo.DeviceTypeInfo.Pid)
                    {
                        case DeviceIdentity.Coolit.Pid.H100iGT:
                        case DeviceIdentity.Coolit.Pid.H110iGT:
                        case DeviceIdentity.Coolit.Pid.H110i:
                        case DeviceIdentity.Coolit.Pid.H100i:
                        case DeviceIdentity.Coolit.Pid.H80:
                            return "Liquid Cooler";
                        default:
                            break;
                    }

                    return string.Empty;
                case DeviceType.Barbuda:
                case DeviceType.BarbudaBootloader:
                case DeviceType.BarbudaLed:
                case DeviceType.Revenant:
                case DeviceType.RevenantBootloader:
                case DeviceType.RevenantLed:
                case DeviceType.Surtur:
                case DeviceType.SurturBootloader:
                case DeviceType.SurturLed:
                    // These pro-device types, and Snark with its bootloader below, are recognised
                    // but have no category name, so they return an empty string instead of
                    // reaching the throw.
                    break;
                case DeviceType.Snark:
                    break;
                case DeviceType.SnarkBootloader:
                    break;
                default:
                    // Any DeviceType not listed in a case above throws, so a new type needs its
                    // own case here before this method can name it.
                    throw new System.ArgumentException("Unknown pid");
            }

            return string.Empty;
        }
    }
}
