/*
 * Direct-light payload holding one colour string under "led-color".
 */
using System;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace CyvaVan.DeviceCache.Items.Settings.DirectLight
{
    [Serializable]
    public class AsetekProDirectLight : BaseDirectLight
    {
        [JsonProperty("led-color")]
        public string Color { get; set; }
    }
}
