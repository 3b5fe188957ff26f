/*
 * An LED strip sensor view model for a Jotun device in which only the strip at index 0 owns two
 * extra front groups, logo and IO. Those groups are created and registered in the shared sensor
 * pool. They are prepended to native group lists, parsed first for direct colors, and saved or
 * reset alongside the base dialog data. When both groups have current settings, a Jotun-specific
 * helper builds the communication payload from general settings, the regular groups and both front
 * groups; otherwise the base payload is used.
 */
namespace CyvaVan.Core.ViewModels.Sensors
{
    using System.Collections.Generic;
    using System.Linq;

    using Common.Shared.DevicesData;
    using Common.Shared.Settings;
    using Common.Shared.Settings.Led;

    using CyvaVan.Core.Services;
    using CyvaVan.Core.Utils;
    using CyvaVan.Core.ViewModels.Sensors.Factories;

    public class JotunLedStripSensorViewModel : LedStripSensorViewModelBase
    {
        private JotunLedStripGroupViewModel jotunIoGroup;

        private JotunLedStripGroupViewModel jotunLogoGroup;

        public JotunLedStripSensorViewModel(
            ProDeviceSensorID sensorId, DeviceViewModelBase parentDevice, string sensorName, IAppCommonServices appServices)
            : base(parentDevice, sensorName, appServices, (int)sensorId.LedIndex, -1)
        {
            // Only strip 0 gets the front groups; for other indexes both fields stay null, which
            // the null checks in save, reset and communication code rely on.
            if (this.Index == 0)
            {
                this.jotunLogoGroup = new JotunLedStripGroupViewModel(parentDevice, this, "1", "Front", appServices, 0);
                this.jotunIoGroup = new JotunLedStripGroupViewModel(parentDevice, this, "2", "Front", appServices, 1);

                // Subscribes this strip's OnIsDirtyChanged handler to both groups so their dirty
                // changes reach this strip.
                this.jotunLogoGroup.IsDirtyChanged += this.OnIsDirtyChanged;
                this.jotunIoGroup.IsDirtyChanged += this.OnIsDirtyChanged;

                SensorViewModelPool.Instance.RegisterSensor(this.jotunIoGroup);
                SensorViewModelPool.Instance.RegisterSensor(this.jotunLogoGroup);
            }

            // Comes after the groups are built, so any override reached from these calls sees them
            // set.
            this.UpdateValue();

            this.ResetDialogData();
        }

        public JotunLedStripGroupViewModel JotunIoGroup
        {
            get
            {
                return this.jotunIoGroup;
            }

            set
            {
                this.Set(ref this.jotunIoGroup, value);
            }
        }

        public JotunLedStripGroupViewModel JotunLogoGroup
        {
            get
            {
                return this.jotunLogoGroup;
            }

            set
            {
                this.Set(ref this.jotunLogoGroup, value);
            }
        }

        public override List<LedStripGroup> GetNativeLedStripGroups()
        {
            var groups = new List<LedStripGroup>();
            // Order matters: logo, then IO, then the base groups.
            if (this.Index == 0)
            {
                groups.Add(this.jotunLogoGroup.ToLedStripGroup());
                groups.Add(this.jotunIoGroup.ToLedStripGroup());
            }

            groups.AddRange(base.GetNativeLedStripGroups());

            return groups;
        }

        protected override LedStripGeneralSettings GetDefaultGeneralSettings()
        {
            return LedStripGeneralSettings.CreateJotunDefault(this.InstanceKey, this.Index);
        }

        protected override void SetDialogMainPartAfterRemove(int id, LedStripGroupViewModel removed)
        {
            base.SetDialogMainPartAfterRemove(id, removed);

            var deviceLedHS = this.ParentDevice as BarbudaAntigua.BarbudaAntiguaLedDeviceViewModelBase;

            // Requires the parent device to be a BarbudaAntiguaLedDeviceViewModelBase; when this
            // strip is its Led1 and the removal left no main dialog part, the IO group becomes the
            // main part.
            if (this == deviceLedHS.Led1 && deviceLedHS.DialogMainPart == null)
            {
                deviceLedHS.DialogMainPart = this.JotunIoGroup;
            }
        }

        internal override byte[] CreateLedCommunicationData()
        {
            var groupStripLogo = this.JotunLogoGroup == null ? null : this.JotunLogoGroup.CurrentSettings;
            var groupStripIo = this.JotunIoGroup == null ? null : this.JotunIoGroup.CurrentSettings;

            // Strips other than index 0 have no front groups and so fall back to the base payload.
            if (groupStripLogo != null && groupStripIo != null)
            {
                return
                    ProDeviceCommunicationDataHelper.CreateJotunLedCommunicationDataFromSettings(
                        this.GeneralSettings, this.LedStripGroups.Select(sp => sp.CurrentSettings.StripGroup).ToList(), groupStripLogo.StripGroup, groupStripIo.StripGroup);
            }

            return base.CreateLedCommunicationData();
        }

        internal override void ParseDirectColors(RgbColor[] data)
        {
            var index = 0;

            if (this.Index == 0)
            {
                // Colors are read sequentially from one array: logo from 0, IO from where the logo
                // ended, then each dialog group in turn. With a long enough array, the logo at 0
                // returns 4, IO reads data[4] and returns 22, so the first dialog group starts at
                // 22.
                index = this.jotunLogoGroup.ParseDirectColors(data, 0);
                index = this.JotunIoGroup.ParseDirectColors(data, index);
            }

            // ToList takes a snapshot, so the loop runs over a copy of the group list.
            foreach (var ledStripGroupViewModel in this.DialogLedStripGroups.ToList())
            {
                index = ledStripGroupViewModel.ParseDirectColors(data, index);
            }
        }

        protected override void InternalSaveDialogData()
        {
            base.InternalSaveDialogData();

            // Base data is saved first, then IO, then logo; the null checks cover strips other
            // than index 0.
            if (this.JotunIoGroup != null)
            {
                this.JotunIoGroup.SaveDialogData();
            }

            if (this.JotunLogoGroup != null)
            {
                this.JotunLogoGroup.SaveDialogData();
            }
        }

        protected override void InternalResetDialogData()
        {
            base.InternalResetDialogData();

            if (this.JotunIoGroup != null)
            {
                this.JotunIoGroup.ResetDialogData();
            }

            if (this.JotunLogoGroup != null)
            {
                this.JotunLogoGroup.ResetDialogData();
            }
        }

        protected override List<ComboboxItemBase<LedStripMode>> GenerateModes()
        {
            var modes = base.GenerateModes();

            if (this.Index == 0)
            {
                // Strip 0 offers every base mode except Off.
                return modes.Where(m => m.Value != LedStripMode.Off).ToList();
            }

            return modes;
        }
    }
}
