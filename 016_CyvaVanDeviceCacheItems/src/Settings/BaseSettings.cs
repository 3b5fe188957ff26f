/*
 * Abstract root for device, logging and notification settings, exposing two operations subclasses
 * must implement: Verify, which reports whether the current values are acceptable, and
 * FillDefault, which writes a subclass's own defaults. The XmlInclude list lets XmlSerializer
 * handle the listed subclasses through a BaseSettings reference. Subclasses separately carry
 * Json.NET attributes for their JSON shape.
 */
using System;
using System.Xml.Serialization;
using CyvaVan.DeviceCache.Items.Settings.Current;
using CyvaVan.DeviceCache.Items.Settings.DebugLogging;
using CyvaVan.DeviceCache.Items.Settings.Fan;
using CyvaVan.DeviceCache.Items.Settings.HddMonitoring;
using CyvaVan.DeviceCache.Items.Settings.Led;
using CyvaVan.DeviceCache.Items.Settings.Notification;
using CyvaVan.DeviceCache.Items.Settings.Pump;
using CyvaVan.DeviceCache.Items.Settings.Device;

namespace CyvaVan.DeviceCache.Items.Settings
{
    /// <summary>
    /// XmlSerializer only knows derived types registered here, so a new subclass that must be
    /// serialized as BaseSettings through XmlSerializer needs its own XmlInclude line.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(ProDeviceLedSettings))]
    [XmlInclude(typeof(DebugLoggingServiceInteractionSettings))]
    [XmlInclude(typeof(PsuAxiCurrentItemSettings))]
    [XmlInclude(typeof(AsetekFanSettings))]
    [XmlInclude(typeof(CoolitFanSettings))]
    [XmlInclude(typeof(AsetekLedSettings))]
    [XmlInclude(typeof(CoolitLedSettings))]
    [XmlInclude(typeof(DramRgbLedSettings))]
    [XmlInclude(typeof(DramSingleLedSettings))]
    [XmlInclude(typeof(AsetekPumpSettings))]
    [XmlInclude(typeof(CoolitPumpSettings))]
    [XmlInclude(typeof(JotunLedSettings))]
    [XmlInclude(typeof(ProDeviceFanSettings))]
    [XmlInclude(typeof(NotificationSettings))]
    [XmlInclude(typeof(PlatinumFanSettings))]
    [XmlInclude(typeof(PsuFanSettings))]
    [XmlInclude(typeof(PsuCurrentSettings))]
    [XmlInclude(typeof(IntegrationDebugLoggingSettings))]
    [XmlInclude(typeof(DramRgbProLedSettings))]
    [XmlInclude(typeof(SpecOmegaLedSettings))]
    [XmlInclude(typeof(HddMonitoringSettings))]
    [XmlInclude(typeof(PlatinumPumpSettings))]
    [XmlInclude(typeof(ProFanDeviceSettings))]
    [XmlInclude(typeof(ProDeviceLedBrightnessSettings))]
    [XmlInclude(typeof(IntegrationCoolingLoggingSettings))]
    [XmlInclude(typeof(DramRgbProLedBrightnessSettings))]
    public abstract class BaseSettings
    {
        /// <summary>
        /// Returns true when the current values are acceptable; it does not change them.
        /// </summary>
        public abstract bool Verify();
        /// <summary>
        /// Overwrites the subclass's defaulted fields; fields it does not touch keep their values.
        /// </summary>
        public abstract bool FillDefault();
    }
}
