using System;

namespace CyvaVan.Devices.Zalvivo
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The enum value as the single byte sent to the supply.
        /// </summary>
        public static byte ToByte(this Enum value)
        {
            return Convert.ToByte(value);
        }
    }
}
