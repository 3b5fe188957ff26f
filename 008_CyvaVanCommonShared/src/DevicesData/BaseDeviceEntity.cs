using System;
using System.Globalization;
using System.Linq;

namespace CyvaVan.Common.Shared.DevicesData
{
    /// <summary>
    /// Base class for all device entities.
    /// </summary>
    [Serializable]
    public abstract class BaseDeviceEntity
    {
        private string deviceId;

        /// <summary>
        /// Gets or sets the USB product id.
        /// </summary>
        public ushort ProductId { get; set; }

        /// <summary>
        /// Gets or sets the USB given vendor id.
        /// </summary>
        public ushort VendorId { get; set; }

        /// <summary>
        /// Gets or sets the version of the device, extracted from the rev string
        /// of the USB device.
        /// </summary>
        public ushort Version { get; set; }

        /// <summary>
        /// Gets or sets the device id.
        /// </summary>
        public string DeviceID
        {
            get { return deviceId; }
            set
            {
                // The ids are parsed again only when the id actually changes; a null or blank id
                // keeps the earlier ids.
                if (deviceId != value)
                {
                    deviceId = value;
                    if (!string.IsNullOrWhiteSpace(deviceId))
                    {
                        string lower = deviceId.ToLower();
                        // Matching is case-insensitive because the string is lowered first; a
                        // missing key gives 0.
                        ProductId = ParseHexId(lower, lower.IndexOf("pid"));
                        VendorId = ParseHexId(lower, lower.IndexOf("vid"));
                        Version = ParseHexId(lower, lower.IndexOf("rev"));
                    }
                }
            }
        }

        /// <summary>        
        /// Returns a <see cref="string"/> that represents the current <see cref="BaseDeviceEntity"/>.        
        /// </summary>        
        /// <returns>            
        /// Return the device id.        
        /// </returns>
        public override string ToString()
        {
            return DeviceID;
        }

        /// <summary>
        /// Parses a hex id from the given string starting to the given id.
        /// </summary>
        /// <param name="s">
        /// The source string
        /// </param>
        /// <param name="nameStartIndex">
        /// The start index of the name of the id in the string.
        /// </param>
        /// <returns>
        /// The parsed id.
        /// </returns>
        protected ushort ParseHexId(string s, int nameStartIndex)
        {
            if (nameStartIndex >= 0)
            {
                // The four hex digits start four characters after the key, skipping it and one
                // separator, so "vid_1234" gives 0x1234. A string too short or not hex there
                // throws.
                return ushort.Parse(s.Substring(nameStartIndex + 4, 4), NumberStyles.HexNumber);
            }

            return 0;
        }
    }
}
