/*
 * Declares a serializable brightness-settings type that adds nothing to BaseBrightnessSettings.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.Settings.Led
{
    [System.Serializable]
    public class ProDeviceLedBrightnessSettings : BaseBrightnessSettings
    {
    }
}
