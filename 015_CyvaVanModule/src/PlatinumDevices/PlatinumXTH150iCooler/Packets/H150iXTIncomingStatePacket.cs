/*
 * Parses the status reply for the third-fan model: it runs the base parse, then appends an Index2
 * fan entry read from a fixed place in the same data.
 */
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Packets;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumDevices.PlatinumXTH150iCooler.Packets
{
    internal class H150iXTIncomingStatePacket : IncomingStatePacket
    {
        public H150iXTIncomingStatePacket(CommandCode code, byte[] data) : base(code, data)
        {
        }

        public override IncomingStateSettings ToSettings()
        {
            IncomingStateSettings incomingStateSettings = base.ToSettings();
            // From offset 38, fields are read in order: a mode byte, the target PWM, a ushort
            // target speed, the current PWM, then the ushort current speed.
            CursorTo(38);
            incomingStateSettings.FanSettings.Add(new FanIncomingSettings
            {
                Index = FanIndexType.Index2,
                Mode = (FanMode)GetValue<byte>(),
                TargetPower = GetPWM(),
                TargetSpeed = GetValue<ushort>(),
                Power = GetPWM(),
                Speed = GetValue<ushort>()
            });
            return incomingStateSettings;
        }
    }
}
