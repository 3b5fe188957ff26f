/*
 * Presents an LED strip sensor for Crystal devices. When its LED index is 0, it also owns two
 * fixed front groups (IO and logo) alongside the ordinary strip groups from the base class. Those
 * two groups are created in the constructor and registered in the shared sensor pool. They then
 * take part in every path that spans the whole sensor: native group lists, the outgoing
 * communication payload, direct-color parsing, and saving or resetting dialog data. For any other
 * index both fields stay null, so each of these paths either checks Index or null-checks the
 * groups first.
 */
namespace CyvaVan.Core.ViewModels.Sensors
{
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Settings.Led;
    using CyvaVan.Core.Services;
    using CyvaVan.Core.Utils;
    using CyvaVan.Core.ViewModels.BarbudaAntigua;
    using CyvaVan.Core.ViewModels.Sensors.Factories;
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Common.Shared.Settings;


    /// <summary>
    /// ViewModel for Crystal LED strip sensor
    /// </summary>
    public class CrystalLedStripSensorViewModel : LedStripSensorViewModelBase
    {
        /// <summary>
        /// Set only when Index is 0, and null otherwise.
        /// </summary>
        private CrystalLedStripGroupViewModel crystalIoGroup;
        private CrystalLedStripGroupViewModel crystalLogoGroup;

        public CrystalLedStripSensorViewModel(ProDeviceSensorID sensorId, DeviceViewModelBase parentDevice, string sensorName, IAppCommonServices appServices)
            : base(parentDevice, sensorName, appServices, (int)sensorId.LedIndex, -1)
        {
            // Index comes from sensorId.LedIndex, passed to the base constructor.
            if (this.Index == 0)
            {
                this.crystalIoGroup = new CrystalLedStripGroupViewModel(parentDevice, this, "1", "Front", appServices, 0);
                this.crystalLogoGroup = new CrystalLedStripGroupViewModel(parentDevice, this, "2", "Front", appServices, 1);
                // Subscribing lets a change in either front group mark this sensor as dirty too.
                this.crystalIoGroup.IsDirtyChanged += this.OnIsDirtyChanged;
                this.crystalLogoGroup.IsDirtyChanged += this.OnIsDirtyChanged;
                SensorViewModelPool.Instance.RegisterSensor(this.crystalIoGroup);
                SensorViewModelPool.Instance.RegisterSensor(this.crystalLogoGroup);
            }
            // The groups must exist before ResetDialogData runs, because InternalResetDialogData
            // resets them as well.
            this.UpdateValue();
            this.ResetDialogData();
        }

        public CrystalLedStripGroupViewModel CrystalIoGroup
        {
            get => this.crystalIoGroup;
            set => this.Set(ref this.crystalIoGroup, value);
        }

        public CrystalLedStripGroupViewModel CrystalLogoGroup
        {
            get => this.crystalLogoGroup;
            set => this.Set(ref this.crystalLogoGroup, value);
        }

        public override List<LedStripGroup> GetNativeLedStripGroups()
        {
            var listGroups = new List<LedStripGroup>();
            if (this.Index == 0)
            {
                // The front groups come first in the returned list, ahead of the base groups.
                listGroups.Add(this.crystalIoGroup.ToLedStripGroup());
                listGroups.Add(this.crystalLogoGroup.ToLedStripGroup());
            }
            listGroups.AddRange(base.GetNativeLedStripGroups());
            return listGroups;
        }

        protected override LedStripGeneralSettings GetDefaultGeneralSettings()
        {
            return LedStripGeneralSettings.CreateCrystalDefault(this.InstanceKey, this.Index);
        }

        protected override void SetDialogMainPartAfterRemove(int id, LedStripGroupViewModel removed)
        {
            base.SetDialogMainPartAfterRemove(id, removed);

            // When this sensor is the parent's Led1 and the removal left the parent without a main
            // part, the IO group becomes the fallback main part.
            var parent = this.ParentDevice as BarbudaAntiguaLedDeviceViewModelBase;
            if (this == parent.Led1 && parent.DialogMainPart == null)
            {
                parent.DialogMainPart = this.CrystalIoGroup;
            }
        }

        internal override byte[] CreateLedCommunicationData()
        {
            // The null-conditional reads give null when Index is not 0, which routes to the base
            // payload.
            var crystalLogoGroupSettings = this.CrystalLogoGroup?.CurrentSettings;
            var crystalIoGroupSettings = this.CrystalIoGroup?.CurrentSettings;
            if (crystalLogoGroupSettings != null && crystalIoGroupSettings != null)
            {
                // Combines the general settings, every strip group's settings, and the IO and logo
                // group settings into one Crystal payload.
                return ProDeviceCommunicationDataHelper.CreateCrystalLedCommunicationDataFromSettings(
                    this.GeneralSettings,
                    this.LedStripGroups.Select(sp => sp.CurrentSettings.StripGroup).ToList(),
                    crystalIoGroupSettings.StripGroup, crystalLogoGroupSettings.StripGroup);
            }
            else
            {
                return base.CreateLedCommunicationData();
            }
        }

        internal override void ParseDirectColors(RgbColor[] data)
        {
            // A shared cursor runs through data in a fixed order: IO group, then logo group, then
            // each dialog group. Each call returns where the next one starts, so with Index 0 the
            // dialog groups begin at slot 6.
            int index = 0;
            if (this.Index == 0)
            {
                index = this.crystalIoGroup.ParseDirectColors(data, index);
                index = this.crystalLogoGroup.ParseDirectColors(data, index);
            }
            // ToList iterates over a new list rather than the live collection.
            foreach (var group in this.DialogLedStripGroups.ToList())
            {
                index = group.ParseDirectColors(data, index);
            }
        }

        protected override void InternalSaveDialogData()
        {
            // The base data is saved first, then each front group that exists.
            base.InternalSaveDialogData();
            if (this.CrystalIoGroup != null)
            {
                this.CrystalIoGroup.SaveDialogData();
            }
            if (this.CrystalLogoGroup != null)
            {
                this.CrystalLogoGroup.SaveDialogData();
            }
        }

        protected override void InternalResetDialogData()
        {
            base.InternalResetDialogData();
            if (this.CrystalIoGroup != null)
            {
                this.CrystalIoGroup.ResetDialogData();
            }
            if (this.CrystalLogoGroup != null)
            {
                this.CrystalLogoGroup.ResetDialogData();
            }
        }

        protected override List<ComboboxItemBase<LedStripMode>> GenerateModes()
        {
            var modes = base.GenerateModes();
            // For index 0 the RGBLedFan mode is removed from the offered modes. Other indices keep
            // the full base list.
            if (this.Index == 0)
            {
                return modes.Where(m => m.Value != LedStripMode.RGBLedFan).ToList();
            }
            else
            {
                return modes;
            }
        }
    }
}
