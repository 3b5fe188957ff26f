using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace CyvaVan.Module.ProDevices.Common
{
    /// <summary>
    /// Helpers the Pro device code calls as extensions.
    /// </summary>
    internal static class ProDeviceExtensions
    {
        /// <summary>
        /// The text of the member's Description attribute, or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : field.GetCustomAttributes(typeof(DescriptionAttribute), false).OfType<DescriptionAttribute>().FirstOrDefault();
            return attribute != null ? attribute.Description : value.ToString();
        }

        /// <summary>
        /// Cuts the array into consecutive pieces of at most size items, e.g. 120 items in pieces
        /// of 50, 50 and 20.
        /// </summary>
        public static IEnumerable<T[]> Split<T>(this T[] items, int size)
        {
            for (var offset = 0; offset < items.Length; offset += size)
            {
                yield return items.Skip(offset).Take(size).ToArray();
            }
        }
    }
}
