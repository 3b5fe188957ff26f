/*
 * Dictionary-backed ISettingsCollection with no file behind it: Initialize always reports success
 * and reloading does nothing.
 */
using System.Collections.Generic;

namespace CyvaVan.Common.Shared.Settings
{
    internal class InMemorySettingsCollection : Dictionary<string, string>, ISettingsCollection
    {
        public bool Initialize(string settingsPath)
        {
            return true;
        }

        public void UpdateConfigExt()
        {
        }
    }
}
