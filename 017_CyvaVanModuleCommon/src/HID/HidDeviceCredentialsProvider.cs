using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyvaVan.Module.Common.HID
{
    public class HidDeviceCredentialsProvider
    {
        /// <summary>
        /// List of all device credentials to be supported by SDK.
        /// </summary>
        public static List<Tuple<int, int>> GetHidDeviceCredentials()
        {
            // The pro family comes first, then the platinum family, then the Coolit, HX and Ixsavo
            // devices of the HID devices module. Duplicates between the families are not removed.
            var result = new List<Tuple<int, int>>();
            result.AddRange(GetProDeviceFamilyCredentials());
            result.AddRange(GetPlatinumFamilyCredentials());
            result.AddRange(GetHidFamilyCredentials());
            return result;
        }

        /// <summary>
        /// List of all the pro device flavors.
        /// </summary>
        /// <returns> List of the pro device device credentials. </returns>
        public static List<Tuple<int, int>> GetProDeviceFamilyCredentials()
        {
            return new List<Tuple<int, int>>
            {
                GetCredentials("1b1c", "0c0b"),

                GetCredentials("1b1c", "0c0c"),

                GetCredentials("1b1c", "0c10"),

                GetCredentials("1b1c", "0c11"),

                GetCredentials("1b1c", "0c1e"),

                GetCredentials("1b1c", "0c1f"),

                GetCredentials("1b1c", "1d0a"),

                GetCredentials("1b1c", "1d0b"),

                GetCredentials("1b1c", "1d00"),

                GetCredentials("1b1c", "1d01"),

                GetCredentials("1b1c", "0c1a"),

                GetCredentials("1b1c", "0c1b"),

                GetCredentials("1b1c", "0c23"),

                GetCredentials("1b1c", "0c24"),

                GetCredentials("1b1c", "1d02"),

                GetCredentials("1b1c", "1d03"),

                GetCredentials("1b1c", "1d06"),

                GetCredentials("1b1c", "1d07"),

                GetCredentials("1b1c", "1d04"),

                GetCredentials("1b1c", "1d05"),

                GetCredentials("1b1c", "1d08"),

                GetCredentials("1b1c", "1d09")
            };
        }

        /// <summary>
        /// List of all the platinum flavors.
        /// </summary>
        /// <returns>List of the platinum device credentials.</returns>
        public static List<Tuple<int, int>> GetPlatinumFamilyCredentials()
        {
            return new List<Tuple<int, int>>
            {
                GetCredentials("1b1c", "0c18"),

                GetCredentials("1b1c", "0c17"),

                GetCredentials("1b1c", "0c14"),

                GetCredentials("1b1c", "0c19"),

                GetCredentials("1b1c", "0c29"),

                GetCredentials("1b1c", "0c20"),

                GetCredentials("1b1c", "0c21"),

                GetCredentials("1b1c", "0c22"),

                GetCredentials("1b1c", "0c30"),

                GetCredentials("1b1c", "0c2d"),

                GetCredentials("1b1c", "0c2e"),

                GetCredentials("1b1c", "0c2f"),

                GetCredentials("1b1c", "0c34"),

                GetCredentials("1b1c", "0c35"),

                GetCredentials("1b1c", "0c36"),

                GetCredentials("1b1c", "0c37"),

                GetCredentials("1b1c", "0c40"),

                GetCredentials("1b1c", "0c41")
            };
        }

        /// <summary>
        /// The Coolit coolers and the HX and Ixsavo power supplies.
        /// </summary>
        public static List<Tuple<int, int>> GetHidFamilyCredentials()
        {
            var result = new List<Tuple<int, int>> { GetCredentials("1b1c", "0c04"), GetCredentials("1b1c", "0c06") };
            foreach (var pid in new[] { "1c03", "1c04", "1c05", "1c06", "1c07", "1c08", "1c09", "1c0a", "1c0b", "1c0c", "1c0d", "1c1e", "1c1f" })
            {
                result.Add(GetCredentials("1b1c", pid));
            }

            return result;
        }

        /// <summary>
        /// Gets the credentials of a hardware device.
        /// </summary>
        /// <param name="vidDescriptor"> Vendor ID </param>
        /// <param name="pidDescriptor"> Product ID </param>
        /// <returns> Tuple : [VendorID, ProductID] </returns>
        private static Tuple<int, int> GetCredentials(string vidDescriptor, string pidDescriptor)
        {
            // AllowHexSpecifier parses digits without a "0x" prefix, so "0c0b" becomes 3083. A
            // malformed string throws a FormatException during static initialisation of
            // HidDeviceCachedProvider.
            int vendorId = int.Parse(vidDescriptor, NumberStyles.AllowHexSpecifier);
            int productId = int.Parse(pidDescriptor, NumberStyles.AllowHexSpecifier);
            return new Tuple<int, int>(vendorId, productId);
        }
    }
}
