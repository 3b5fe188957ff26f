/*
 * Maps a 19-byte settings message to named byte properties: index 0 is the command byte, and
 * indices 1 to 18 hold LED intensities, fade and high-temperature colours, the high temperature
 * value, timing and sequence bytes, four enable flags, BootMe and FanType. The parsing constructor
 * and ToByteArray walk the fields in the same order, so a message read in is written back byte for
 * byte.
 */
namespace CyvaVan.Module.AsetekCooler.AsetekAPI
{
    using System;

    class AsetekRuntimeSettings
    {
        private static readonly byte command = 0x10;

        internal byte Command
        {
            get
            {
                return command;
            }
        }

        /// <summary>
        /// The declaration order mirrors the byte positions used in both the constructor and
        /// ToByteArray; a new field must go at the same index in both places.
        /// </summary>
        internal byte RedLedIntensity { get; set; }
        internal byte GreenLedIntensity { get; set; }
        internal byte BlueLedIntensity { get; set; }
        internal byte FadeR { get; set; }
        internal byte FadeG { get; set; }
        internal byte FadeB { get; set; }
        internal byte HighR { get; set; }
        internal byte HighG { get; set; }
        internal byte HighB { get; set; }
        internal byte HighTemp { get; set; }
        internal byte FadeThrobInt { get; set; }
        internal byte ThrobSeq { get; set; }
        /// <summary>
        /// The Is* flags are raw bytes rather than bools, and any value that was parsed is passed
        /// through unchanged.
        /// </summary>
        internal byte IsLightEnable { get; set; }
        internal byte IsFadeEnable { get; set; }
        internal byte IsThrobEnable { get; set; }
        internal byte IsHighTempEnable { get; set; }
        internal byte BootMe { get; set; }
        internal byte FanType { get; set; }

        internal AsetekRuntimeSettings()
        {
        }

        internal AsetekRuntimeSettings(Byte[] data)
        {
            // Requires at least 19 bytes; a shorter array passes this check but throws on the
            // indexing below.
            if (data[0] != AsetekRuntimeSettings.command)
            {
                throw new InvalidOperationException();
            }

            this.RedLedIntensity = data[1];
            this.GreenLedIntensity = data[2];
            this.BlueLedIntensity = data[3];
            this.FadeR = data[4];
            this.FadeG = data[5];
            this.FadeB = data[6];
            this.HighR = data[7];
            this.HighG = data[8];
            this.HighB = data[9];
            this.HighTemp = data[10];
            this.FadeThrobInt = data[11];
            this.ThrobSeq = data[12];
            this.IsLightEnable = data[13];
            this.IsFadeEnable = data[14];
            this.IsThrobEnable = data[15];
            this.IsHighTempEnable = data[16];
            this.BootMe = data[17];
            this.FanType = data[18];
        }

        internal Byte[] ToByteArray()
        {
            Byte[] data = new Byte[]
            {
                this.Command,
                this.RedLedIntensity,
                this.GreenLedIntensity,
                this.BlueLedIntensity,
                this.FadeR,
                this.FadeG,
                this.FadeB,
                this.HighR,
                this.HighG,
                this.HighB,
                this.HighTemp,
                this.FadeThrobInt,
                this.ThrobSeq,
                this.IsLightEnable,
                this.IsFadeEnable,
                this.IsThrobEnable,
                this.IsHighTempEnable,
                this.BootMe,
                this.FanType,
            };

            return data;
        }
    }
}
