using System;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using PlatinumDevices = CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using Commons = CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
    /// <summary>
    /// Represents incoming packet that containes information about current led mode.
    /// </summary>
    class IncomingLedModePacket : IncomingPacketBase
    {
        #region Constructors

        /// <summary>
        /// Initialize new instance of IncomingLedPacket.
        /// </summary>
        /// <param name="code">Packet command code.</param>
        /// <param name="data">Packet data.</param>
        public IncomingLedModePacket(CommandCode code, Byte[] data)
            : base(code, data)
        {
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Gets led mode Settings.
        /// </summary>
        /// <returns>Led mode Settings</returns>
        public OutgoingLedModeSettings ToSettings()
        {
            OutgoingLedModeSettings modeSettings = new OutgoingLedModeSettings(0);
            Verify();
            // Offsets 4..19 hold the temperature block, 20..21 the random colour indexes, 22
            // onward the six cycle records of five bytes each (ending at 51), and 52 the
            // brightness.
            CursorTo(4);

            // temperature settings
            Byte mode = GetValue<Byte>();
            // 0xFF marks that no temperature settings are present, so those bytes are skipped.
            if (mode != 0xff)
            {
                OutgoingLedTemperatureSettings tempSettings = new OutgoingLedTemperatureSettings(true);
                tempSettings.Temps.Add((SByte)GetValue<Byte>());

                // settings must have a value for each temp
                Byte blue = GetValue<Byte>();
                Byte green = GetValue<Byte>();
                Byte red = GetValue<Byte>();
                tempSettings.Colors.Add(new RgbColor(red, green, blue));
                
                modeSettings.TemperatureSettings = tempSettings;
            }


            CursorTo(20);
            modeSettings.RandomColorIndex0 = GetValue<Byte>();
            modeSettings.RandomColorIndex1 = GetValue<Byte>();

            // cycle settings
            CursorTo(22);
            for (Int32 i = 0; i < 6; i++)
            {
                CursorTo((Byte)(22 + i * 5));
                mode = GetValue<Byte>();
                // A mode byte of 0 marks an empty cycle slot, and its four remaining bytes are not
                // read. Each iteration moves the cursor to the start of its own record, so the
                // next record is still read from its own offset.
                if (mode != 0)
                {
                    LedCycleSettings cycle = new LedCycleSettings();
                    cycle.Mode = (LedCycleMode)mode;
                    // Low byte plus high byte times 255. Example: bytes 0x10 and 0x02 give 16 +
                    // 510 = 526.
                    cycle.Rate = (UInt16)(GetValue<Byte>() + GetValue<Byte>() * 255);
                    cycle.FirstIndex = GetValue<Byte>();
                    cycle.LastIndex = GetValue<Byte>();
                    if (cycle.Mode != LedCycleMode.NotSet)
                    {
                        modeSettings.Cycles.Add(cycle);
                    }
                }
            }

            CursorTo(52);
            modeSettings.Brightness = ReadPercentValue(GetValue<Byte>());

            return modeSettings;
        }

        private Byte ReadPercentValue(Byte value)
        {
            // Scales 0..255 to 0..100 with rounding. Example: 128 gives (12800 + 127) / 255 = 50.
            return (Byte)((value * 100 + 127) / 255);
        }

        #endregion
    }
}
