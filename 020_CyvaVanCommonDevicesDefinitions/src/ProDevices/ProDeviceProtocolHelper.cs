/*
 * Works out which protocol version to use with a device: the highest the device supports, capped
 * by the version the device reports as a string such as "P02".
 */
using System;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Common.DevicesDefinitions.ProDevices
{
    public static class ProDeviceProtocolHelper
    {
        public static ProDeviceProtocol FanDetectionProtocolLevel
        {
            get { return ProDeviceProtocol.VerP04; }
        }

        public static ProDeviceProtocol GetActualProtocol(this DeviceDistinguishInfo deviceInfo)
        {
            // Antigua device
            if (AntiguaFamilyDefinition.IsMember(deviceInfo))
            {
                return AntiguaFamilyDefinition.ActualProtocol;
            }

            // Barbuda device
            if (BarbudaFamilyDefinition.IsMember(deviceInfo))
            {
                return BarbudaFamilyDefinition.ActualProtocol;
            }

            // Devices outside the Antigua and Barbuda families get the largest value of the
            // ProDeviceProtocol enum.
            return Enum.GetValues(typeof(ProDeviceProtocol)).Cast<ProDeviceProtocol>().Max();
        }

        public static ProDeviceProtocol GetProtocol(string protocol, DeviceDistinguishInfo deviceInfo)
        {
            // Null, empty, no leading uppercase P, "P" alone or a non-numeric tail all give
            // VerP00.
            if (string.IsNullOrEmpty(protocol) || protocol[0] != 'P')
                return ProDeviceProtocol.VerP00;

            string temp = protocol.Substring(1);
            int val = 0;
            if (int.TryParse(temp, out val))
            {
                var actualProtocol = GetActualProtocol(deviceInfo);

                // Picks the smaller of the actual protocol and val + 1: "P02" gives val 2, so an
                // actual protocol valued 3 or less is returned, otherwise enum value 3.
                if ((int)actualProtocol - 1 <= val)
                    return actualProtocol;
                else
                    return (ProDeviceProtocol)(val + 1);
            }

            return ProDeviceProtocol.VerP00;
        }
    }
}
