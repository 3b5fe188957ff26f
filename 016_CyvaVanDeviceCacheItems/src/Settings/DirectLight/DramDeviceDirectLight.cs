/*
 * Direct-light payload with a list of colour strings under "colors".
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CyvaVan.DeviceCache.Items.Settings.DirectLight
{
    [Serializable]
    public class DramDeviceDirectLight : BaseDirectLight
    {
        [JsonProperty("colors")]
        public List<string> Colors { get; set; }
    }
}
