/*
 * Describes one LED group effect and serializes it into a fixed 22-byte layout. It can be filled
 * from a bare mode, from a settings-level LedStripGroup or from a LedNativeGroup. The strip path
 * remaps double-color modes and blanks the colors when random color applies. The native-group path
 * copies every field as given, including start index and length.
 */
using CyvaVan.Common;
using CyvaVan.Common.Shared.Settings.Led;

namespace CyvaVan.Module.ProDevices.Common
{
    internal class ProDeviceGroupLedCommand
    {
        /// <summary>
        /// Sets only Index and Mode. Length, Speed, Direction, ColorType, the colors and the
        /// temperatures stay at their zero defaults, so the serialized command carries just the
        /// mode.
        /// </summary>
        public ProDeviceGroupLedCommand(LedStripGroupMode mode)
        {
            Index = 0;
            Mode = mode;
        }

        public ProDeviceGroupLedCommand( LedStripGroup strip ) 
        {
            Mode = strip.Mode;
            // DoubleColorRainbow and DoubleColorTwinkling are sent as Rainbow and Twinkling.
            if (Mode == LedStripGroupMode.DoubleColorRainbow )
            {
                Mode = LedStripGroupMode.Rainbow;
            }
            else if (Mode == LedStripGroupMode.DoubleColorTwinkling)
            {
                Mode = LedStripGroupMode.Twinkling;
            }

            Speed = strip.Speed;
            Direction = strip.Direction;
            // IsRandom checks strip.Mode, not the remapped Mode, so DoubleColorTwinkling still
            // counts as a mode that allows random color.
            ColorType = IsRandom(strip) ? LedStripColorType.Random : LedStripColorType.Static;

            const byte zeroByte = 0;

            // With random color, all nine color bytes are sent as zero; otherwise the three colors
            // are copied channel by channel. This constructor never sets Index or Length, so both
            // stay 0.
            RedFirst = IsRandom(strip) ? zeroByte : strip.ColorFirst.Red;
            GreenFirst = IsRandom(strip) ? zeroByte : strip.ColorFirst.Green;
            BlueFirst = IsRandom(strip) ? zeroByte : strip.ColorFirst.Blue;

            RedSecond = IsRandom(strip) ? zeroByte : strip.ColorSecond.Red;
            GreenSecond = IsRandom(strip) ? zeroByte : strip.ColorSecond.Green;
            BlueSecond = IsRandom(strip) ? zeroByte : strip.ColorSecond.Blue;

            RedThird = IsRandom(strip) ? zeroByte : strip.ColorThird.Red;
            GreenThird = IsRandom(strip) ? zeroByte : strip.ColorThird.Green;
            BlueThird = IsRandom(strip) ? zeroByte : strip.ColorThird.Blue;

            TempFirst = strip.TempFirst;
            TempSecond = strip.TempSecond;
            TempThird = strip.TempThird;
            TempId = strip.TempId;
        }

        public ProDeviceGroupLedCommand( LedNativeGroup group ) 
        {
            // Unlike the strip constructor, position and length come from the group, and mode and
            // color type are copied without remapping.
            Index = group.StartIndex;
            Length = group.Length;

            Mode = group.Mode;
            Speed = group.Speed;
            Direction = group.Direction;
            ColorType = group.ColorType;

            RedFirst = group.ColorFirst.Red;
            GreenFirst = group.ColorFirst.Green;
            BlueFirst = group.ColorFirst.Blue;

            RedSecond = group.ColorSecond.Red;
            GreenSecond = group.ColorSecond.Green;
            BlueSecond = group.ColorSecond.Blue;

            RedThird = group.ColorThird.Red;
            GreenThird = group.ColorThird.Green;
            BlueThird = group.ColorThird.Blue;

            TempFirst = group.TempFirst;
            TempSecond = group.TempSecond;
            TempThird = group.TempThird;
            TempId = group.TempId;
        }

        public byte Index { get; set; }
        public byte Length { get; set; }
        public LedStripGroupMode Mode { get; set; }
        public LedStripGroupSpeed Speed { get; set; }
        public LedStripGroupDirection Direction { get; set; }
        public LedStripColorType ColorType { get; set; }
        public byte TempId { get; set; }

        public byte RedFirst { get; set; }
        public byte GreenFirst { get; set; }
        public byte BlueFirst { get; set; }

        public byte RedSecond { get; set; }
        public byte GreenSecond { get; set; }
        public byte BlueSecond { get; set; }

        public byte RedThird { get; set; }
        public byte GreenThird { get; set; }
        public byte BlueThird { get; set; }

        public ushort TempFirst { get; set; }
        public ushort TempSecond { get; set; }
        public ushort TempThird { get; set; }

        public byte[] ToByteArray()
        {
            // Each temperature is scaled by 100 before being split into two bytes, so 45 becomes
            // 4500. This is the same scale GetTempValue divides out when reading reports.
            CLinkUint16 tFirst = new CLinkUint16( TempFirst*100 );
            CLinkUint16 tSecond = new CLinkUint16( TempSecond*100 );
            CLinkUint16 tThird = new CLinkUint16( TempThird*100 );

            // Bytes 0 to 5 hold index, length, mode, speed, direction and color type, and byte 6
            // holds the temperature id. Bytes 7 to 15 hold red, green and blue of the first,
            // second and third colors. Bytes 16 to 21 hold the three scaled temperatures, each
            // with the high byte first.
            return new byte[]
            {
                Index,
                Length,
                (byte) Mode,
                (byte) Speed,
                (byte) Direction,
                (byte) ColorType,

                TempId,

                RedFirst,
                GreenFirst,
                BlueFirst,

                RedSecond,
                GreenSecond,
                BlueSecond,

                RedThird,
                GreenThird,
                BlueThird,

                tFirst.HighByte,
                tFirst.LowByte,

                tSecond.HighByte,
                tSecond.LowByte,

                tThird.HighByte,
                tThird.LowByte,
            };
        }

        private static bool IsRandom( LedStripGroup strip )
        {
            // Random color applies only to the listed modes. A strip marked Random in any other
            // mode, such as Rainbow, keeps its configured colors and is sent with ColorType
            // Static.
            return (strip.ColorType == LedStripColorType.Random)
                   && (strip.Mode == LedStripGroupMode.Flash
                       || strip.Mode == LedStripGroupMode.ColorShift
                       || strip.Mode == LedStripGroupMode.Twinkling
                       || strip.Mode == LedStripGroupMode.DoubleColorTwinkling
                       || strip.Mode == LedStripGroupMode.StaticRainbow
                       || strip.Mode == LedStripGroupMode.DefaultDoubleColor
                       || strip.Mode == LedStripGroupMode.Visor);
        }
    }
}
