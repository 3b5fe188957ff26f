/*
 * Decodes a device state report into IncomingStateSettings. After Verify and two skipped bytes,
 * each GetValue, GetPWM or GetTemperature call takes no offset, so the call order here is what
 * selects each field. A status other than Success stops decoding with an exception. Otherwise it
 * fills in firmware, packet count, countdown, two fan records, one pump record, the fail-safe flag
 * and the hash.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared.Extensions;
using CyvaVan.Module.PlatinumDevices.Common.Exceptions;
using CyvaVan.Module.PlatinumDevices.Common.Utils;
using CyvaVan.Module.PlatinumDevices.Common.Settings;

namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
    /// <summary>
    /// Cujo Incoming Data State Packet
    /// </summary>
    /// <seealso cref="CyvaVan.Module.PlatinumDevices.Common.Packets.IncomingStatePacketBase" />
    internal class IncomingStatePacket : IncomingStatePacketBase
    {
        public IncomingStatePacket(Enums.CommandCode code, byte[] data) : base(code, data)
        {
        }

        /// <summary>
        /// Converts to setting object.
        /// </summary>
        /// <returns></returns>
        public virtual IncomingStateSettings ToSettings()
        {
            var settings = new IncomingStateSettings();

            // Verify runs before any field is taken, and two bytes are skipped before the firmware
            // version.
            Verify()
                .SkipValue<byte>()
                .SkipValue<byte>();

            settings.FirmwareVersion = GetValue<byte>();        // _firmware
            settings.FirmwareRevision = GetValue<byte>();       // _revision

            var status = (Enums.PacketStatus)GetValue<byte>();  // _statusCodes

            // Any status other than Success throws PlatinumDeviceStatusException, so returned
            // settings always carry Success in Status.
            if (status != Enums.PacketStatus.Success)
                throw new PlatinumDeviceStatusException(status);

            settings.Status = status;

            settings.PacketCount = GetValue<ushort>();

            // The temperature comes before the countdown byte in the stream but belongs to the
            // pump, so it is read here and attached to the pump record below.
            float temp = GetTemperature();

            settings.CountdownTimeout = GetValue<byte>();

            // Two fan records follow, for indexes 0 and 1, each read as mode, target PWM, target
            // speed, PWM and speed; the member order in the initializer is the read order, and the
            // pump record below uses the same layout.
            for (int i = 0; i < 2; i++)
            {
                settings.FanSettings.Add(new Settings.Entity.FanIncomingSettings()
                {
                    Index = (Enums.FanIndexType)i,
                    Mode = (Enums.FanMode)GetValue<byte>(),
                    TargetPower = GetPWM(), //_target_pwm
                    TargetSpeed = GetValue<ushort>(),
                    Power = GetPWM(), // _pwm
                    Speed = GetValue<ushort>()
                });
            }


            settings.PumpSettings.Add(new Settings.Entity.PumpSettings()
            {
                Index = Enums.PumpIndexType.Index0,
                Mode = (Enums.PumpMode)GetValue<byte>(),
                TargetPower = GetPWM(),
                TargetSpeed = GetValue<ushort>(),
                Power = GetPWM(), // _pwm
                Speed = GetValue<ushort>(),
                Temperature = temp
            });

            // Any nonzero byte means fail-safe On.
            settings.FailSafeState = GetValue<byte>() != 0 ? PlatinumDeviceFailSafeState.On : PlatinumDeviceFailSafeState.Off;

            settings.HashCode = GetValue<uint>();               // _hash

            return settings;
        }

        /// <summary>
        /// Creates an exact copy of this object
        /// </summary>
        /// <returns></returns>
        public override IncomingStatePacketBase Clone()
        {
            // The data array is cloned so the copy does not share its buffer with this packet.
            return new IncomingStatePacket(code, data.Clone() as byte[]);
        }
    }
}
