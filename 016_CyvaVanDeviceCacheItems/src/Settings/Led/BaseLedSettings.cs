/*
 * Defines LED settings for several device families, each serialized with Newtonsoft.Json and able
 * to fill defaults, verify itself and produce an alert variant for a given color. The Asetek pro
 * settings check how many colors a mode needs. The DRAM bases add a list of sync modules and a
 * check for whether two settings share a module. The pro device settings hold two channels, verify
 * both, and pack them into native byte arrays, looking up each group's temperature sensor through
 * the shared external temperature service. Borealis settings reuse that class but swap which JSON
 * key fills which channel.
 */
namespace CyvaVan.DeviceCache.Items.Settings.Led
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.Led;
    using CyvaVan.DeviceCache.Items.Devices;
    using CyvaVan.DeviceCache.Items.Settings.Led.Enums;
    using DramLedSpeedDirection = CyvaVan.DeviceCache.Items.Settings.Led.Enums.DramLedSpeedDirection;
    using DramLedSyncDelay = CyvaVan.DeviceCache.Items.Settings.Led.Enums.DramLedSyncDelay;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    /// <summary>
    /// Provide led settings
    /// </summary>
    public abstract class BaseLedSettings : BaseSettings
    {
        /// <summary>
        /// Implementations return a new settings object that shows the given color, leaving the
        /// current instance unchanged.
        /// </summary>
        internal abstract BaseSettings GetAlertSettings(string color);
    }

    [Serializable]
    public abstract class BaseBrightnessSettings : BaseSettings
    {
        [JsonProperty("brightness")]
        public int Brightness { get; set; }

        public override bool FillDefault()
        {
            // Verify below does not check this value, so any brightness, even outside 0–100,
            // passes.
            this.Brightness = 100;

            return true;
        }

        public override bool Verify()
        {
            return true;
        }
    }

    /// <summary>
    /// Asetek pro led settings
    /// </summary>
    [Serializable]
    public class AsetekProLedSettings : BaseLedSettings
    {
        public AsetekProLedSettings()
        {
            // Starting with empty lists lets Verify count colors on a freshly constructed
            // instance.
            this.Colors = new List<string>();
            this.Temperatures = new List<float>();
        }
        /// <summary>
        /// Gets or sets led mode
        /// </summary>
        [JsonProperty("mode")]
        [JsonConverter(typeof(StringEnumConverter))]
        public AsetekProDeviceLedMode Mode { get; set; }

        /// <summary>
        /// Gets or sets led speed
        /// </summary>
        [JsonProperty("speed")]
        [JsonConverter(typeof(StringEnumConverter))]
        public AsetekProDeviceLedSpeed Speed { get; set; }

        /// <summary>
        /// Gets or sets list of colors in RGB hex format.
        /// </summary>
        /// <value>
        /// The colors.
        /// </value>
        /// <remarks>
        /// Count of entries depend on <see cref="Mode" />
        /// </remarks>
        [JsonProperty("colors")]
        public List<string> Colors { get; set; }

        /// <summary>
        /// Gets or sets list of temperatures.
        /// </summary>
        /// <value>
        /// The temperatures.
        /// </value>
        [JsonProperty("temperatures")]
        public List<float> Temperatures { get; set; }

        /// <summary>
        /// Fills default data.
        /// </summary>
        /// <returns></returns>
        public override bool FillDefault()
        {
            // Rainbow needs no colors, so these defaults pass Verify with the empty lists set
            // below.
            this.Mode = AsetekProDeviceLedMode.Rainbow;
            this.Speed = AsetekProDeviceLedSpeed.Medium;
            this.Colors = new List<string>();
            this.Temperatures = new List<float>();

            return true;
        }

        /// <summary>
        /// Verify data
        /// </summary>
        /// <returns>
        /// true - if data is correct
        /// </returns>
        public override bool Verify()
        {
            // Each mode needs a minimum number of colors: for example, ColorShift with one color
            // fails and with two passes, and Temperature needs three. The Temperatures list is
            // never checked, and any mode not listed falls through to false.
            switch (this.Mode)
            {
                case AsetekProDeviceLedMode.Rainbow:
                    return true;
                case AsetekProDeviceLedMode.Blink:
                case AsetekProDeviceLedMode.ColorPulse:
                    return this.Colors.Count >= 1;
                case AsetekProDeviceLedMode.ColorShift:
                    return this.Colors.Count >= 2;
                case AsetekProDeviceLedMode.Static:
                    return this.Colors.Count >= 1;
                case AsetekProDeviceLedMode.Temperature:
                    return this.Colors.Count >= 3;
            }

            return false;
        }

        internal override BaseSettings GetAlertSettings(string color)
        {
            // The alert is a Static mode with one color, which meets that mode's minimum of one in
            // Verify; Speed keeps its default value.
            return new AsetekProLedSettings
            {
                Mode = AsetekProDeviceLedMode.Static,
                Colors = new List<string> {color},
            };
        }
    }

    [Serializable]
    public abstract class BaseSyncModulesDramLedSettings : BaseLedSettings, ISettingsRelated
    {
        protected BaseSyncModulesDramLedSettings()
        {
            this.SyncModules = new List<int>();
        }

        /// <summary>
        /// Gets or sets list of modules to sync
        /// </summary>
        [JsonProperty("sync-modules")]
        public List<int> SyncModules { get; set; }

        public abstract bool IsRelated(BaseSettings settings);

        protected bool CheckSyncModulesIntersect(BaseSettings settings)
        {
            // Precondition: settings must derive from this class, because the result of the
            // as-cast is used without a null check.
            var dramLedSettings = settings as BaseSyncModulesDramLedSettings;

            // True when the two lists share at least one module, e.g. {0, 2} and {2, 3} share 2;
            // an empty list on either side gives false.
            return dramLedSettings.SyncModules.Intersect(this.SyncModules).Any();
        }
    }

    /// <summary>
    /// Provide dram led settings
    /// </summary>
    [Serializable]
    public abstract class BaseDramLedSettings : BaseSyncModulesDramLedSettings
    {
        protected BaseDramLedSettings()
        {
            this.SyncModules = new List<int>();
        }
        /// <summary>
        /// Gets or sets led delay
        /// </summary>
        [JsonProperty("sync-delay")]
        [JsonConverter(typeof(StringEnumConverter))]
        public DramLedSyncDelay SyncDelay { get; set; }

        /// <summary>
        /// Gets or sets direction to sync
        /// </summary>
        [JsonProperty("sync-direction")]
        [JsonConverter(typeof(StringEnumConverter))]
        public DramLedSpeedDirection SyncDirection { get; set; }
    }

    [Serializable]
    public class ProDeviceLedSettings : BaseLedSettings, ITemperatureBasedSettings
    {
        public ProDeviceLedSettings()
        {
            // Both channels exist from construction, so Verify, GetBytes and the temperature
            // methods can call into them directly.
            this.ChannelOne = new ProDeviceLedChannel();
            this.ChannelTwo = new ProDeviceLedChannel();
        }

        [JsonProperty("channel-one")]
        public virtual ProDeviceLedChannel ChannelOne { get; set; }

        [JsonProperty("channel-two")]
        public virtual ProDeviceLedChannel ChannelTwo { get; set; }

        public override bool FillDefault()
        {
            // Reports that no defaults are filled and leaves both channels as they are.
            return false;
        }

        public override bool Verify()
        {
            // The && short-circuits, so ChannelTwo is not verified once ChannelOne fails.
            return this.ChannelOne.Verify() && this.ChannelTwo.Verify();
        }

        public bool HasExternalTemperatureSensor()
        {
            return this.ChannelOne.HasExternalTemperatureSensor() || this.ChannelTwo.HasExternalTemperatureSensor();
        }

        public byte[] GetExternalTemperatureBytes(BaseDevice parentDevice)
        {
            // The result is laid out as [len1][bytes1][len2][bytes2]. With lengths 3 and 5 the
            // array has 10 bytes: ret[0]=3, bytes1 sit at 1–3, ret[4]=5, and bytes2 sit at 5–9.
            // Each length is stored as one byte, so it keeps only its low 8 bits.
            var temp1Bytes = ChannelOne.GetExternalTemperatureBytes(parentDevice);
            var temp2Bytes = ChannelTwo.GetExternalTemperatureBytes(parentDevice);
            var ret = new byte[temp1Bytes.Length + temp2Bytes.Length + 2];
            ret[0] = (byte)temp1Bytes.Length;
            ret[1 + temp1Bytes.Length] = (byte)temp2Bytes.Length;
            Buffer.BlockCopy(temp1Bytes, 0, ret, 1, temp1Bytes.Length);
            Buffer.BlockCopy(temp2Bytes, 0, ret, temp1Bytes.Length + 2, temp2Bytes.Length);

            return ret;
        }

        internal override BaseSettings GetAlertSettings(string color)
        {
            // Each channel builds its own alert form for the color, so the two channels are
            // converted independently.
            return new ProDeviceLedSettings
                       {
                           ChannelOne = this.ChannelOne.GetAlertSettings(color),
                           ChannelTwo = this.ChannelTwo.GetAlertSettings(color),
                       };
        }

        public byte[] GetBytes(BaseDevice device)
        {
            // Brightness is truncated to a byte, and each group is converted with the device so
            // its temperature sensor can be resolved.
            var native = new LedNativeChannels
                             {
                                 FirstBrightness = (byte)this.ChannelOne.Brightness,
                                 SecondBrightness = (byte)this.ChannelTwo.Brightness,
                                 FirstMode = this.ConvertToChannelType(this.ChannelOne.ChannelType),
                                 SecondMode = this.ConvertToChannelType(this.ChannelTwo.ChannelType),
                                 FirstChannelGroups = this.ChannelOne.Groups.Select(g => this.ConvertToLedNativeGroup(g, device)).ToArray(),
                                 SecondChannelGroups = this.ChannelTwo.Groups.Select(g => this.ConvertToLedNativeGroup(g, device)).ToArray()
                             };

            return native.ConvertToBytes();
        }

        private LedNativeMode ConvertToChannelType(ProDeviceLedChannelType channelType)
        {
            switch (channelType)
            {
                case ProDeviceLedChannelType.Disconnected:
                    return LedNativeMode.Disconnected;
                case ProDeviceLedChannelType.NonSpFan:
                    return LedNativeMode.NonSpFan;
                case ProDeviceLedChannelType.SpFan:
                    return LedNativeMode.SpFan;
            }

            // Any channel type other than the three mapped ones throws here, so GetBytes fails for
            // it.
            throw new NotImplementedException();
        }

        private LedNativeGroup ConvertToLedNativeGroup(ProDeviceLedGroup group, BaseDevice device)
        {
            // The sensor lookup decides TempId below: an external sensor is marked 0xFF, otherwise
            // the internal sensor index is sent.
            var externalTemp = GlobalLocator.ExternalTemperatureService.GetExternalTemperature(device, group.ExternalTemperatureSensor);
            // At most three colors and three temperatures are used; missing ones become
            // default(RgbColor) or 0. An empty color list selects Random color type, and any
            // colors select Static. Enum fields pass through a byte cast, so the group values must
            // fit the native byte-sized enums.
            return new LedNativeGroup
            {
                ColorFirst = group.Colors.Count > 0 ? RgbColor.ConvertFromStringFormat(group.Colors[0]) : default(RgbColor),
                ColorSecond = group.Colors.Count > 1 ? RgbColor.ConvertFromStringFormat(group.Colors[1]) : default(RgbColor),
                ColorThird = group.Colors.Count > 2 ? RgbColor.ConvertFromStringFormat(group.Colors[2]) : default(RgbColor),
                ColorType = group.Colors.Count == 0 ? LedStripColorType.Random : LedStripColorType.Static,
                Direction = (LedStripGroupDirection)(byte)group.Direction,
                Length = (byte)group.Length,
                StartIndex = (byte)group.StartIndex,
                Mode = (LedStripGroupMode)(byte)group.GroupMode,
                Speed = (LedStripGroupSpeed)(byte)group.Speed,
                TempId = externalTemp.IsExternal ? (byte)0xFF : externalTemp.InternalSensorIndex,
                TempFirst = (ushort) (group.Temperatures.Count > 0 ? group.Temperatures[0] : 0),
                TempSecond = (ushort) (group.Temperatures.Count > 1 ? group.Temperatures[1] : 0),
                TempThird = (ushort)(group.Temperatures.Count > 2 ? group.Temperatures[2] : 0),
            };
        }
    }

    [Serializable]
    public class BorealisLedSettings : ProDeviceLedSettings
    {
        /// <summary>
        /// The JSON key "channel-two" fills ChannelOne and "channel-one" fills ChannelTwo, so
        /// Borealis JSON has the opposite channel order from the base class. GetBytes still writes
        /// ChannelOne first.
        /// </summary>
        [JsonProperty("channel-two")]
        public override ProDeviceLedChannel ChannelOne { get; set; }

        [JsonProperty("channel-one")]
        public override ProDeviceLedChannel ChannelTwo { get; set; }
    }
}
