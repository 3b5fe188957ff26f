/*
 * Drives a two-channel LED controller view model. It listens to the shared device data stream,
 * turns colour and model packets into view model state, and chooses which LED group the dialog
 * shows and whether that group can be removed. The constructor subscribes, checks stored settings,
 * builds Led1 and Led2 through the factory, hooks their dirty events, selects a group, starts the
 * effect controller and, in software playback, may push control settings. Led1 owns a fixed logo
 * group and a fixed IO group, which are handled apart from the ordinary strip groups.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.BarbudaAntigua;
using CyvaVan.Core.ViewModels.BarbudaAntigua.Barbuda;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using CyvaVan.Core.ViewModels.Sensors.LedStrips;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;

namespace CyvaVan.Core.ViewModels.ProDevices.Crystal
{
    public sealed class CrystalLedDeviceViewModel : BarbudaAntiguaLedDeviceViewModelBase
    {
        /// <summary>
        /// Handle for the filtered subscription; only packets that pass IsThisDeviceData reach
        /// ProcessData.
        /// </summary>
        private readonly IDisposable subscription;

        // Constructors
        public CrystalLedDeviceViewModel(DeviceInstance instance, IAppCommonServices appCommonServices, SensorViewModelFactory factory) : base(instance, appCommonServices, factory)
        {
            this.Title = "Crystal.Title";
            this.DeviceNameForSensorPrefix = "570X LED";

            // The subscription exists before Led1 and Led2 are assigned, so a packet that arrives
            // early finds them null; the null check in UpdateLedColor lets that case through.
            this.subscription = appCommonServices.DataService.Data.Where(this.IsThisDeviceData).Subscribe(this.ProcessData);

            // Despite its name, the flag is true when at least one of channels Index0 and Index1
            // has no stored settings according to HasStoredSettings. It is computed before the
            // strips are created.
            var hasStoredSettings = !LedStripChannelController.HasStoredSettings(instance, appCommonServices.AppSettings, ProDeviceLedStripIndexType.Index0) ||
                                    !LedStripChannelController.HasStoredSettings(instance, appCommonServices.AppSettings, ProDeviceLedStripIndexType.Index1);

            // Both strips use the same sensor ID apart from LedIndex, which is Index0 for Led1 and
            // Index1 for Led2. The cast throws InvalidCastException if the factory returns any
            // other type.
            this.Led1 = (CrystalLedStripSensorViewModel)factory.CreateProDeviceSensorViewModel(this,
                new ProDeviceSensorID(
                    ProDeviceSensorType.LedStrip,
                    ProDeviceFanIndexType.Index0,
                    ProDeviceTempIndexType.Index0,
                    ProDeviceVoltageIndexType.Voltage3V)
                { LedIndex = ProDeviceLedStripIndexType.Index0 });
            this.Led2 = (CrystalLedStripSensorViewModel)factory.CreateProDeviceSensorViewModel(this,
                new ProDeviceSensorID(
                    ProDeviceSensorType.LedStrip,
                    ProDeviceFanIndexType.Index0,
                    ProDeviceTempIndexType.Index0,
                    ProDeviceVoltageIndexType.Voltage3V)
                { LedIndex = ProDeviceLedStripIndexType.Index1 });

            // Dirty changes on either strip go to the same handler.
            this.Led1.IsDirtyChanged += this.OnIsDirtyChanged;
            this.Led2.IsDirtyChanged += this.OnIsDirtyChanged;

            // With Led1 and useChannel false, DialogMainPart becomes Led1's CrystalIoGroup.
            this.SelectFirstItem(this.Led1, false);
            // The flag passed is true only if PlaybackModes contains Hardware.
            this.StartEffectController(this.PlaybackModes.Any(m => m == ProDevicePlaybackMode.Hardware));

            // Control settings are sent only when Software playback is available and a channel
            // lacked stored settings, and only after the strips and effect controller exist.
            if (this.PlaybackModes.Any(m => m == ProDevicePlaybackMode.Software))
            {
                if (hasStoredSettings == true)
                {
                    this.SendControlSettings();
                }
            }
        }

        // Methods
        public override void ProcessData(DeviceCommunicationData data)
        {
            // Every packet is classified by the sensor type in its path token; an unexpected type
            // is ignored.
            var sensorType = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceSensorType>(data.DevicePathToken);
            // Only LedColor and Model packets change state. Protocol comes from the first payload
            // byte of the first Model packet while it is still Unknown, and an empty payload
            // throws IndexOutOfRangeException.
            switch (sensorType)
            {
                case ProDeviceSensorType.LedColor:
                    this.UpdateLedColor(data);
                    break;
                case ProDeviceSensorType.Model:
                    if (this.Protocol == ProDeviceProtocol.Unknown)
                        this.Protocol = (ProDeviceProtocol)data.Data[0];
                    break;
                case ProDeviceSensorType.LedStrip:
                    break;
                default: break;
            }
        }

        public override void SelectFirstItem(LedStripSensorViewModelBase led, Boolean useChannel)
        {
            // For Led1: with useChannel it picks the first dialog group, or CrystalLogoGroup if
            // there is none; without useChannel it picks CrystalIoGroup. For Led2 it picks the
            // first dialog group, and if there is none it leaves DialogMainPart unchanged.
            if (led is CrystalLedStripSensorViewModel crystalLed)
            {
                if (object.ReferenceEquals(crystalLed, this.Led1))
                {
                    if (useChannel == true)
                    {
                        if (crystalLed.DialogLedStripGroups.Count > 0)
                        {
                            this.DialogMainPart = crystalLed.DialogLedStripGroups[0];
                        }
                        else
                        {
                            this.DialogMainPart = crystalLed.CrystalLogoGroup;
                        }
                    }
                    else
                    {
                        this.DialogMainPart = crystalLed.CrystalIoGroup;
                    }
                }
                else
                {
                    if (crystalLed.DialogLedStripGroups.Count > 0)
                    {
                        this.DialogMainPart = crystalLed.DialogLedStripGroups[0];
                    }
                }
            }
            else
            {
                // A null led or a non-Crystal led falls back to Led1's logo group (with
                // useChannel) or IO group, then to Led2's first dialog group, and otherwise clears
                // the selection.
                if (this.Led1 != null)
                {
                    if (useChannel == true)
                    {
                        this.DialogMainPart = ((CrystalLedStripSensorViewModel)this.Led1).CrystalLogoGroup;
                    }
                    else
                    {
                        this.DialogMainPart = ((CrystalLedStripSensorViewModel)this.Led1).CrystalIoGroup;
                    }
                }
                else if (this.Led2 != null && this.Led2.DialogLedStripGroups.Count > 0)
                {
                    this.DialogMainPart = this.Led2.DialogLedStripGroups[0];
                }
                else
                {
                    this.DialogMainPart = null;
                }
            }
        }

        /// <summary>
        /// True only when a part is selected and it is neither of Led1's fixed groups. A null
        /// selection gives false, because the second branch tests the same null again.
        /// </summary>
        protected override bool CanRemove() =>
            this.DialogMainPart != null ? ((CrystalLedStripSensorViewModel)this.Led1).CrystalIoGroup != this.DialogMainPart && ((CrystalLedStripSensorViewModel)this.Led1).CrystalLogoGroup != this.DialogMainPart
                            : this.DialogMainPart != null;

        /// <summary>
        /// Outgoing payloads are addressed by this device's instance key and a path token built for
        /// the Led controller type.
        /// </summary>
        protected override DeviceCommunicationData PrepareCommunicationData(Byte[] data) =>
            new DeviceCommunicationData(this.InstanceKey, ProDevicePathTokenParser.Instance.CreateToken(ProDeviceControllerType.Led), data);

        protected override LedStripSensorViewModelBase GetActualViewModel(LedStripGroupViewModel part)
        {
            // When the base finds no owner, Led1's logo and IO groups still map back to Led1; any
            // other unmatched part gives null.
            var actual = base.GetActualViewModel(part);

            if (actual == null)
            {
                if (this.Led1 != null)
                {
                    if (part == ((CrystalLedStripSensorViewModel)this.Led1).CrystalLogoGroup ||
                        part == ((CrystalLedStripSensorViewModel)this.Led1).CrystalIoGroup)
                        return this.Led1;
                }
            }

            return actual;
        }

        protected override void ShowProtocolCompatibilityWarning()
        {
            // Both texts come from the string provider, using the Barbuda warning key and the
            // CopyTo key.
            this.ShowDialog(this.Services.StringProvider.GetString("Barbuda.ProtocolCompatibilityWarning"), this.Services.StringProvider.GetString("CopyTo"));
        }

        // Private methods
        private void UpdateLedColor(DeviceCommunicationData data)
        {
            // Both values come from the path token. Channel Index0 selects Led1 and every other
            // value selects Led2.
            var channel = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceLedStripIndexType>(data.DevicePathToken);
            var groupIndex = (Int32)ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceLedGroupIndexType>(data.DevicePathToken);

            var led = channel == ProDeviceLedStripIndexType.Index0 ? this.Led1 : this.Led2;
            if (led != null)
            {
                // Logo and IoPanel always update Led1's fixed groups, even for a Led2 packet. They
                // are tested before the range check, so their values never index the strip list.
                if (groupIndex == (Int32)ProDeviceLedGroupIndexType.Logo)
                {
                    CrystalLedDeviceViewModel.SetTempControllableColor(data, (this.Led1 as CrystalLedStripSensorViewModel).CrystalLogoGroup);
                    return;
                }
                else if (groupIndex == (Int32)ProDeviceLedGroupIndexType.IoPanel)
                {
                    CrystalLedDeviceViewModel.SetTempControllableColor(data, (this.Led1 as CrystalLedStripSensorViewModel).CrystalIoGroup);
                    return;
                }
                else if (led.LedStripGroups.Count > groupIndex)
                {
                    CrystalLedDeviceViewModel.SetTempControllableColor(data, led.LedStripGroups[groupIndex]);
                }
            }
        }

        private static void SetTempControllableColor(DeviceCommunicationData data, LedStripGroupViewModel ledGroup)
        {
            // The payload becomes the group's colour only in Temperature mode; in any other mode
            // the packet has no effect.
            if (ledGroup.LedStripGroupMode == LedStripGroupMode.Temperature)
                ledGroup.TempControllableColor = new RgbColor(data.Data);
        }
    }
}
