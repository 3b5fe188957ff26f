/*
 * Extends the cooler data processor for a model with a third fan. Reading cooling settings takes
 * two round trips: the pump and fan reply, then a reply requested with the GetLedIndex1 command
 * code, whose first fan entry and curve are copied in as fan Index2. Writing sends the dedicated
 * third-fan packet before the standard one. State replies are parsed with the extended state
 * packet, and LED palette indexes go out in the variant palette packet.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Exceptions;
using CyvaVan.Module.PlatinumDevices.Common.Packets;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using CyvaVan.Module.PlatinumDevices.Common.Utils;
using A1Packets = CyvaVan.Module.PlatinumDevices.PlatinumXTH150iCooler.Packets;
using CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves;
using CyvaVan.Module.PlatinumDevices.PlatinumCooler;
using HidSharp;
using System;
using System.Linq;

namespace CyvaVan.Module.PlatinumDevices.PlatinumXTH150iCooler
{
    internal class H150iXTCoolerDataProcessor : PlatinumCoolerDataProcessor
    {
        public H150iXTCoolerDataProcessor(DeviceInstance deviceInstance, HidDevice hidDevice)
            : base(deviceInstance, hidDevice)
        {
        }

        public override OutgoingPumpFanSettings ReadCoolingSettings(int atomicId)
        {
            NotifyMessageSended(MessageLevel.Mid, "Read Cooling Settings");

            try
            {
                // The protocol is set on the first read because the packet factory below takes
                // Protocol to pick how to parse each reply.
                if (Protocol == ProtocolVersion.Unknown)
                {
                    SetProtocolVersion(atomicId);
                }

                var bytes3 = WriteAndRead(new OutgoingReadPacket(CommandCode.GetPumpFan, sequenceCounter), atomicId);
                IncomingFanPacketBase packet = IncomingFanPacketFactory.GetPacket(CommandCode.GetPumpFan, bytes3, Protocol);
                OutgoingPumpFanSettings pumpFanSettings = packet.ToFanSettings(logger);
                // The second request uses the GetLedIndex1 code, and Mix3rdFan takes its parsed
                // reply as the source for the third fan.
                var bytes = WriteAndRead(new OutgoingReadPacket(CommandCode.GetLedIndex1, sequenceCounter), atomicId);
                packet = IncomingFanPacketFactory.GetPacket(CommandCode.GetLedIndex1, bytes, Protocol);
                Mix3rdFan(pumpFanSettings, packet.ToFanSettings(logger));
                DefaultCurveLogger.DebugPlatinumSettings(logger, "Read performance settings", pumpFanSettings);
                // A successful read clears the EFM8 failure counter. The catch below increments it
                // and then calls TryRebootEFM8, so only consecutive failures build it up.
                hidCommunicationHandler.EFM8Reboot.StatusExceptionCounter = 0;
                return pumpFanSettings;
            }
            catch (PlatinumDeviceException ex)
            {
                string mess = string.Format("Warning: {0}", ex.Message);
                NotifyMessageSended(MessageLevel.Mid, mess);
                hidCommunicationHandler.EFM8Reboot.StatusExceptionCounter += 1;
                TryRebootEFM8();
            }

            // Null is returned only after a PlatinumDeviceException, so callers must handle it.
            // Any other exception from the reads passes to the caller.
            return null;
        }

        protected override IncomingStateSettings ParseIncomingStatePacket(byte[] data)
        {
            A1Packets.H150iXTIncomingStatePacket h150iXTIncomingStatePacket = new A1Packets.H150iXTIncomingStatePacket(CommandCode.GetStatus, data);
            return h150iXTIncomingStatePacket.ToSettings();
        }

        public override void SetFanAndPumpSettings(OutgoingPumpFanSettings settings, int atomicId)
        {
            NotifyMessageSended(MessageLevel.Mid, "Write Fan and Pump Settings");
            // The third-fan packet is written first, and only when the settings carry an Index2
            // fan. The V2 fan packet is written on every call.
            if (settings.FanSettings.Any((FanOutgoingSettings s) => s.Index == FanIndexType.Index2))
            {
                Write(new A1Packets.H150iXTOutgoingFanPacket(logger, sequenceCounter, settings, fillingCurve), atomicId, true);
            }
            Write(new OutgoingFanPacketV2(logger, sequenceCounter, settings, fillingCurve), atomicId, true);
        }

        public override void SetLedPaletteIndexSettings(OutgoingLedPaletteIndexSettings settings, int atomicId)
        {
            // Null settings, a null index list or an empty list write and log nothing.
            if (settings != null && settings.Indexes != null && settings.Indexes.Count > 0)
            {
                NotifyMessageSended(MessageLevel.Mid, "Write LED Palette Indexes");
                Write(new A1Packets.H150iXTOutgoingLedPaletteIndexPacket(sequenceCounter, settings), atomicId, true);
            }
        }

        /// <summary>
        /// Copies source's first fan entry and first curve into target, both under Index2. Nothing
        /// happens if either argument is null, and each part is skipped when source has no entry of
        /// that kind.
        /// </summary>
        private void Mix3rdFan(OutgoingPumpFanSettings target, OutgoingPumpFanSettings source)
        {
            if (target != null && source != null)
            {
                if (source.FanSettings.Count > 0)
                {
                    FanOutgoingSettings es = source.FanSettings[0];
                    target.FanSettings.Add(new FanOutgoingSettings
                    {
                        Index = FanIndexType.Index2,
                        Mode = es.Mode,
                        Power = es.Power,
                        Speed = es.Speed,
                        ExternalTemperature = es.ExternalTemperature
                    });
                }
                if (source.FanCurveSettings.Count > 0)
                {
                    FanCurveSettings cs = source.FanCurveSettings[0];
                    target.FanCurveSettings.Add(new FanCurveSettings(FanIndexType.Index2, cs.Temps, cs.Powers));
                }
            }
        }
    }
}
