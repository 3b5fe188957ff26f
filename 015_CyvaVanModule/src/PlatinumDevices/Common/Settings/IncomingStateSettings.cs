/*
 * Collects one incoming device state report: firmware and packet values, a countdown timeout, the
 * fail-safe state and a hash, together with per-pump and per-fan entries. The constructor creates
 * both lists empty and their setters are private, so callers fill these lists rather than replace
 * them.
 */
namespace CyvaVan.Module.PlatinumDevices.Common.Settings {
    using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
    using CyvaVan.Module.PlatinumDevices.Common.Enums;
    using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
    using System;
    using System.Collections.Generic;

    internal class IncomingStateSettings {

        #region Public Properties

        public Byte FirmwareVersion { get; set; }

        public Byte FirmwareRevision { get; set; }

        public PacketStatus Status { get; set; }

        public UInt16 PacketCount { get; set; }

        public Byte CountdownTimeout { get; set; }

        public List<PumpSettings> PumpSettings { get; private set; }

        public List<FanIncomingSettings> FanSettings { get; private set; }

        public PlatinumDeviceFailSafeState FailSafeState { get; set; }

        public UInt32 HashCode { get; set; }

        #endregion

        #region Public Methods

        public IncomingStateSettings() {
            FanSettings = new List<FanIncomingSettings>();
            PumpSettings = new List<PumpSettings>();
        }

        #endregion

    }
}
