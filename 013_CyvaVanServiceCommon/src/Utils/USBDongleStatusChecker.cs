/*
 * Queries WMI for two USB devices sharing one vendor ID and reports failure if either has
 * ConfigManagerErrorCode 41 or 28.
 */
using System.Management;

namespace CyvaVan.Service.Common.Utils
{
    // ReSharper disable once InconsistentNaming
    public static class USBDongleStatusChecker
    {
        public static bool IsCorrect()
        {
            var errorCodeDongle0 = GetUSBDriverErrorCode("1b1c", "1c00");
            var errorCodeDongle1 = GetUSBDriverErrorCode("1b1c", "1c02");
            // A device that is not found yields -1, which passes, so absent dongles count as
            // correct.
            return errorCodeDongle0  != 41 && errorCodeDongle0 != 28 && errorCodeDongle1 != 41 &&  errorCodeDongle1 != 28;
        }

        private static int GetUSBDriverErrorCode(string vId, string pId)
        {
            // A string ignores the X format specifier, so the upper-cased IDs are inserted as
            // given. LIKE with % matches any DeviceId containing, for example, VID_1B1C&PID_1C00.
            string query = string.Format("SELECT {0} FROM Win32_PnPEntity WHERE DeviceId LIKE '%VID_{1:X}&PID_{2:X}%'", "ConfigManagerErrorCode", vId.ToUpperInvariant(), pId.ToUpperInvariant());

            using (var searcher = new ManagementObjectSearcher(query))
            {
                // The first matching entity with a parsable code decides the result, and any later
                // matches are ignored.
                foreach (ManagementObject entity in searcher.Get())
                {
                    var result = entity.GetPropertyValue("ConfigManagerErrorCode");

                    if (result != null)
                    {
                        var res = 0;

                        if (int.TryParse(result.ToString(), out res))
                            return res;
                    }
                }

            }

            // Returns -1 when nothing matches or no code could be parsed.
            return -1;
        }
    }
}
