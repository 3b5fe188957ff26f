using System;

namespace CyvaVan.Common.Shared.Settings.Led
{
    /// <summary>
    /// Led strip group partition configuration.
    /// </summary>
    [Serializable]
    public struct LedStripGroup
    {
        /// <summary>
        /// The length field is left out of binary serialization, so Length is always 0 after
        /// deserialization and has to be set again.
        /// </summary>
        [NonSerialized]
        private byte length;

        /// <summary>
        /// Default group settings.
        /// </summary>
        public static LedStripGroup Default
        {
            get
            {
                var bytes = new LedStripGroup
                {
                    Mode = LedStripGroupMode.RainbowWave,
                    Speed = LedStripGroupSpeed.Middle,
                    Direction = LedStripGroupDirection.Forward,
                    ColorType = LedStripColorType.Fixed,
                    ColorFirst = new RgbColor(0, 255, 0),
                    ColorSecond = new RgbColor(255, 255, 0),
                    ColorThird = new RgbColor(255, 0, 0),
                    TempFirst = 25,
                    TempSecond = 35,
                    TempThird = 45,
                };

                return bytes;
            }
        }

        /// <summary>
        /// Length of led strip that has the same configuration.
        /// </summary>
        public byte Length
        {
            get { return this.length; }
            set { this.length = value; }
        }

        /// <summary>
        /// Applied led strip groups.
        /// </summary>
        public byte GroupId { get; set; }

        /// <summary>
        /// Led strip configuration type.
        /// </summary>
        public LedStripGroupType Type { get; set; }

        /// <summary>
        /// Led strip light mode.
        /// </summary>
        public LedStripGroupMode Mode { get; set; }

        /// <summary>
        /// Led strip light effect speed.
        /// </summary>
        public LedStripGroupSpeed Speed { get; set; }

        /// <summary>
        /// Led strip light effect direction.
        /// </summary>
        public LedStripGroupDirection Direction { get; set; }

        /// <summary>
        /// Color type such as fixed or temp.
        /// </summary>
        public LedStripColorType ColorType { get; set; }

        /// <summary>
        /// Temperature sensor identifier.
        /// </summary>
        public byte TempId { get; set; }

        /// <summary>
        /// First led strip color
        /// </summary>
        public RgbColor ColorFirst { get; set; }

        /// <summary>
        /// Second led strip color.
        /// </summary>
        public RgbColor ColorSecond { get; set; }

        /// <summary>
        /// Third led strip color.
        /// </summary>
        public RgbColor ColorThird { get; set; }

        /// <summary>
        /// Temperature threshold based color 1.
        /// </summary>
        public ushort TempFirst { get; set; }

        /// <summary>
        /// Temperature threshold based color 2.
        /// </summary>
        public ushort TempSecond { get; set; }

        /// <summary>
        /// Temperature threshold based color 3.
        /// </summary>
        public ushort TempThird { get; set; }
    }
}
