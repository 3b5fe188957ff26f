/*
 * Builds raw byte payloads for RGB Pro lighting, each exposed through Data. EffectSelector packs
 * one effect into a fixed 20-byte record. Each of its properties owns its own offsets, so they can
 * be set in any order. StaticSelector instead writes one 4-byte entry per LED from a list of
 * colors.
 */
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using System.Linq;
using System;
using System.Text;

namespace CyvaVan.Module.Dram.RgbPro
{
    public abstract class Selector
    {
        public byte[] Data { get; protected set; }
    }

    public sealed class EffectSelector : Selector
    {
        /// <summary>
        /// The layout is: byte 0 effect type, 1 speed, 2 color mode, 3 direction, 4-7 and 8-11 the
        /// two colors, 12-15 the random seed, and 16-19 the option.
        /// </summary>
        public const int Size = 20;

        public EffectSelector()
        {
            Data = new byte[Size];
        }

        public DramRgbProEffectType EffectType
        {
            get { return (DramRgbProEffectType)Data[0]; }
            set { Data[0] = (byte)value; }
        }

        public DramRgbProEffectSpeed Speed
        {
            get { return (DramRgbProEffectSpeed)Data[1]; }
            set { Data[1] = (byte)value; }
        }

        public DramRgbProColorMode ColorMode
        {
            get { return (DramRgbProColorMode)Data[2]; }
            set { Data[2] = (byte)value; }
        }

        public DramRgbProDirection Direction
        {
            get { return (DramRgbProDirection)Data[3]; }
            set { Data[3] = (byte)value; }
        }

        /// <summary>
        /// The getter reads only red, green and blue; the fourth byte written by SetColor is not
        /// part of the returned color.
        /// </summary>
        public RgbColor Color1
        {
            get { return new RgbColor(Data[4], Data[5], Data[6]); }
            set { this.SetColor(ref value, 4); }
        }

        public RgbColor Color2
        {
            get { return new RgbColor(Data[8], Data[9], Data[10]); }
            set { this.SetColor(ref value, 8); }
        }

        public uint RandomSeed
        {
            get { return CyvaVan.Common.Shared.DataSerialization.ByteDataDeserializer.ConvertUIntFromBytes(new[] { Data[12], Data[13], Data[14], Data[15] }); }
            set
            {
                // BitConverter writes in the machine's byte order, so the stored seed and option
                // bytes follow the host's endianness.
                var bytes = BitConverter.GetBytes(value);
                Data[12] = bytes[0];
                Data[13] = bytes[1];
                Data[14] = bytes[2];
                Data[15] = bytes[3];
            }
        }

        public Int32 Option
        {
            get { return CyvaVan.Common.Shared.DataSerialization.ByteDataDeserializer.ConvertIntFromBytes(new[] { Data[16], Data[17], Data[18], Data[19] }); }
            set
            {
                var bytes = BitConverter.GetBytes(value);
                Data[16] = bytes[0];
                Data[17] = bytes[1];
                Data[18] = bytes[2];
                Data[19] = bytes[3];
            }
        }

        /// <summary>
        /// Writes red, green, blue and then 255 into the four bytes starting at position.
        /// </summary>
        private void SetColor(ref RgbColor value, int position)
        {
            this.Data[position] = value.Red;
            this.Data[position + 1] = value.Green;
            this.Data[position + 2] = value.Blue;
            this.Data[position + 3] = 255;
        }
    }

    public class StaticSelector : Selector
    {
        /// <summary>
        /// Each LED takes four bytes: red, green, blue, 255. A non-zero modeOption reverses the
        /// colors first. LED 0 always uses the first color, and later LEDs cycle by i %
        /// colors.Length. With 4 LEDs and colors A,B,C they get A,B,C,A, or C,B,A,C when reversed.
        /// At least one color is needed when ledsCount is positive.
        /// </summary>
        public StaticSelector(int ledsCount, int modeOption, params RgbColor[] colors)
        {
            if (modeOption != 0)
            {
                colors = colors.Reverse().ToArray();
            }

            this.Data = new byte[ledsCount * 4];
            for (int i = 0; i < ledsCount; ++i)
            {
                var colorIndex = i == 0 ? 0 : i % colors.Length; // because of 0 led is a monolith
                this.Data[i * 4] = colors[colorIndex].Red;
                this.Data[i * 4 + 1] = colors[colorIndex].Green;
                this.Data[i * 4 + 2] = colors[colorIndex].Blue;
                this.Data[i * 4 + 3] = 255;
            }
        }
    }
}
