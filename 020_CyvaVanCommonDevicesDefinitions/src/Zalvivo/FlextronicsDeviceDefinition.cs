/*
 * Groups the power supply model names, the list of supported models, the checks that recognise
 * this device family from its identification strings, and the PCIe channel count and channel names
 * for each model. Recognition goes through IsFlextronicsDevice, which accepts the two dongle
 * entries and anything IsBarrettDevice accepts.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using System.Collections.Generic;

namespace CyvaVan.Common.DevicesDefinitions.Zalvivo
{
    public static class FlextronicsDeviceDefinition
    {
        public const string DeviceName = "Elmetec Link(TM) USB Dongle";

        public const string AX1500i = "AX1500i";

        public const string AX1200i = "AX1200i";

        public const string AX860i = "AX860i";

        public const string AX760i = "AX760i";

        public const string AX850i = "AX850i";

        public const string AX1000i = "AX1000i";

        public const string AX1300i = "AX1300i";

        public const string AX1600i = "AX1600i";

        private const string GPUCPU = "GPU/CPU";

        private const string ATX24Pin = "24-pin";

        private const string SATAPATA = "SATA/PATA";

        /// <summary>
        /// Holds all eight model names, and GetPCIeChannelsCount gives each of them a non-zero
        /// count.
        /// </summary>
        public static readonly IReadOnlyCollection<string> SupportedDevices = new[] { AX1500i, AX1200i, AX860i, AX760i, AX850i, AX1000i, AX1300i, AX1600i };

        private static readonly DeviceDistinguishInfo DistinguishInfoDongle = new DeviceDistinguishInfo("1c00", "1b1c");

        private static readonly DeviceDistinguishInfo DistinguishInfoDongleAX1500i = new DeviceDistinguishInfo("1c02", "1b1c");

        /// <summary>
        /// Only the 1c00 entry is exposed here; the 1c02 entry is used just inside
        /// IsFlextronicsDevice.
        /// </summary>
        public static DeviceDistinguishInfo DefaultDistinguishInfo
        {
            get { return DistinguishInfoDongle; }
        }

        public static bool IsFlextronicsDevice(DeviceInstance instance)
        {
            return IsFlextronicsDevice(instance.DeviceTypeInfo);
        }

        public static bool IsFlextronicsDevice(DeviceDistinguishInfo devInfo)
        {
            // Relies on DeviceDistinguishInfo.Equals for the two dongle entries, then falls back
            // to the pid list in IsBarrettDevice.
            return devInfo.Equals(DistinguishInfoDongle) ||
                devInfo.Equals(DistinguishInfoDongleAX1500i) ||
                IsBarrettDevice(devInfo);
        }

        public static bool IsBarrettDevice(DeviceInstance instance)
        {
            return IsBarrettDevice(instance.DeviceTypeInfo);
        }

        public static bool IsBarrettDevice(DeviceDistinguishInfo devInfo)
        {
            // Exact, case-sensitive string checks: the vid must be 1b1c and the pid one of 1c0e,
            // 1c0f, 1c10 or 1c11.
            return devInfo.Vid.Equals("1b1c") &&
                   (devInfo.Pid.Equals("1c0e") ||
                    devInfo.Pid.Equals("1c0f") ||
                    devInfo.Pid.Equals("1c10") ||
                    devInfo.Pid.Equals("1c11"));
        }

        /// <summary>
        /// Matched exactly against the model constants; null or any unlisted name gives 0. Example:
        /// AX1200i gives 8.
        /// </summary>
        public static int GetPCIeChannelsCount(string devName)
        {
            switch (devName)
            {
                // 6 x PCIe 8-Pin
                case AX760i:
                case AX860i:
                    return 6;

                // 8 x PCIe 8-Pin
                case AX1200i:
                    return 8;

                // 10 x PCIe 8-Pin
                case AX850i:
                case AX1000i:
                case AX1300i:
                case AX1500i:
                case AX1600i:
                    return 10;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// SATA and ATX get fixed names; every other index becomes "GPU/CPU #" followed by its
        /// value plus one, so value 2 gives "GPU/CPU #3".
        /// </summary>
        public static string GetPCIeChannelName(FlextronicsOutput12VIndexType index)
        {
            if (index == FlextronicsOutput12VIndexType.SATA)
            {
                return SATAPATA;
            }

            return index == FlextronicsOutput12VIndexType.ATX
                ? ATX24Pin
                : GPUCPU + " #" + ((int)index + 1).ToString();
        }
    }
}
