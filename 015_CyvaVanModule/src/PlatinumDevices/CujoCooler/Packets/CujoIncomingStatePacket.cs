/*
 * Parses a status reply into incoming state settings, reading fields in a fixed order with a
 * moving cursor, so each GetValue call depends on the reads before it. Any status other than
 * Success or TempFail throws before fan or pump data is read. The reply carries two fan records
 * and one pump record. The second fan record is then reshaped into a second pump entry, which gets
 * a temperature read from byte 49, leaving a single fan in the result.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Exceptions;
using CyvaVan.Module.PlatinumDevices.Common.Packets;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Packets
{
    internal class CujoIncomingStatePacket : IncomingStatePacketBase
    {
        public CujoIncomingStatePacket(CommandCode code, byte[] data)
            : base(code, data)
        {
        }

        public IncomingStateSettings ToSettings()
        {
            IncomingStateSettings incomingSettings = new IncomingStateSettings();
            // The two bytes after the verified header are skipped to reach the firmware version.
            Verify()
                .SkipValue<byte>()
                .SkipValue<byte>();
            incomingSettings.FirmwareVersion = GetValue<byte>();
            incomingSettings.FirmwareRevision = GetValue<byte>();
            var status = (PacketStatus)GetValue<byte>();
            if (status != PacketStatus.Success && status != PacketStatus.TempFail)
            {
                throw new PlatinumDeviceStatusException(status, $"Status reading got an unsuccessful response 0x{(byte)status:X2} ({status.ToString()}).");
            }
            incomingSettings.Status = status;
            incomingSettings.PacketCount = GetValue<ushort>();
            // This temperature is read at this point to keep the byte order intact, but it is only
            // attached to pump 0 after the fan records.
            float temperatureCelsius0 = GetPositiveOrZeroTemperature();
            incomingSettings.CountdownTimeout = GetValue<byte>();

            // Fans.
            for (int fanIndex = 0; fanIndex < 2; ++fanIndex)
            {
                // Each record is read as mode, target power, target speed, power and speed. Object
                // initializer members run in the order written, so reordering these lines changes
                // which bytes land in which field.
                incomingSettings.FanSettings.Add(new FanIncomingSettings
                {
                    Index = (FanIndexType)(byte)fanIndex,
                    Mode = (FanMode)GetValue<byte>(),
                    TargetPower = GetPWM(),
                    TargetSpeed = GetValue<ushort>(),
                    Power = GetPWM(),
                    Speed = GetValue<ushort>()
                });
           }

            // Pump.
            {
                incomingSettings.PumpSettings.Add(new PumpSettings
                {
                    Index = PumpIndexType.Index0,
                    Mode = (PumpMode)GetValue<byte>(),
                    TargetPower = GetPWM(),
                    TargetSpeed = GetValue<ushort>(),
                    Power = GetPWM(),
                    Speed = GetValue<ushort>(),
                    Temperature = temperatureCelsius0
                });
            }

            incomingSettings.FailSafeState = GetValue<byte>() != 0 ? PlatinumDeviceFailSafeState.On : PlatinumDeviceFailSafeState.Off;
            incomingSettings.HashCode = GetValue<uint>();

            // Jumps past any bytes after the hash to the second temperature at byte 49.
            CursorTo(49);
            {
                float temperatureCelsius1 = GetPositiveOrZeroTemperature();
                // Only the speed of the second fan record is carried over; the mode is NotSet and
                // the power fields are left unset.
                incomingSettings.PumpSettings.Add(new PumpSettings
                {
                    Index = PumpIndexType.Index1,
                    Mode = PumpMode.NotSet,
                    Speed = incomingSettings.FanSettings[1].Speed,
                    Temperature = temperatureCelsius1
                });
                // The removal must come after its speed is copied; the result then holds one fan
                // and two pumps.
                incomingSettings.FanSettings.RemoveAt(1);
            }
            return incomingSettings;
        }

        public override IncomingStatePacketBase Clone()
        {
            // Copies the byte array, so the clone's data is separate from this packet's buffer.
            return new CujoIncomingStatePacket(code, data.Clone() as byte[]);
        }
    }
}
