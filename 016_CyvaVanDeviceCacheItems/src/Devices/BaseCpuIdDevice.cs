/*
 * Base for devices whose index is read from a trailing "#number" suffix in a name.
 */
namespace CyvaVan.DeviceCache.Items.Devices
{
    using System;
    using System.Text.RegularExpressions;
    using Common.Shared.Communication;

    public abstract class BaseCpuIdDevice : BaseDevice
    {
        protected BaseCpuIdDevice(string id, ICommunicationProvider communicationProvider)
            : base(id, communicationProvider)
        {
        }

        /// <summary>
        /// A name like "Core #3" gives 3. A name with no trailing "#digits", or with digits too
        /// large for an int, gives 0 because TryParse leaves index at 0.
        /// </summary>
        protected int GetIndex(string name)
        {
            Regex regex = new Regex("#(\\d+)$");
            var match = regex.Match(name);
            if (match.Groups.Count > 1)
            {
                int index = 0;
                Int32.TryParse(match.Groups[1].Value, out index);
                return index;
            }

            return 0;
        }
    }
}
