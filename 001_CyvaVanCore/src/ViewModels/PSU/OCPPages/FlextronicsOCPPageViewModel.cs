/*
 * View model for the over-current protection page of one 12V output channel on a Flextronics
 * device. It keeps a fault limit meant to lie between 20 and 40. Each change goes through a
 * throttled subject, so a burst of edits reaches the device once after a quiet period and is then
 * saved. The base class's OCP enabled flag has its own throttled stream. Stored settings hold the
 * fault limit, and the settings key and unique identifier are both specialised by the output
 * index.
 */
namespace CyvaVan.Core.ViewModels.PSU.OCPPages
{
    using System;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;

    using CyvaVan.Common.DevicesDefinitions;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.Zalvivo;
    using CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Core.Services;
    using CyvaVan.Core.ViewModels.Sensors;

    public sealed class FlextronicsOCPPageViewModel : PSUOCPPageViewModelBase<FlextronicsDeviceViewModel>
    {
        /// <summary>
        /// Upper and lower bounds exposed to the view through MaximumFaultValue and
        /// MinimumFaultValue; the setter does not check values against them.
        /// </summary>
        private const int MaxFaultValue = 40;

        private const int MinFaultValue = 20;

        /// <summary>
        /// Carries every value assigned to FaultLimitValue; the constructor throttles it into
        /// OnSetFaultLimit.
        /// </summary>
        private readonly Subject<int> faultLimitValuesSubject = new Subject<int>();

        private int faultLimitValue = MaxFaultValue;

        public FlextronicsOCPPageViewModel(FlextronicsDeviceViewModel device, FlextronicsOutput12VIndexType index, IAppCommonServices services)
            : base(device, FlextronicsDeviceDefinition.GetPCIeChannelName(index), services)
        {
            this.OutputIndex = index;
            // GetChannelNumber reads OutputIndex, so OutputIndex must be assigned on the line
            // before.
            this.ChannelNumber = this.GetChannelNumber();
            this.CurrentSensor = new CurrentSensorViewModel(device, services, this.NameKey, true, 15);
            this.faultLimitValuesSubject.Throttle(ThrottleTimeSpan).Subscribe(this.OnSetFaultLimit);
            this.OCPEnabledObservable.Throttle(ThrottleTimeSpan).Subscribe(this.OnSetOCPEnabled);
            this.RestoreState();
        }

        public int ChannelNumber { get; private set; }

        public FlextronicsOutput12VIndexType OutputIndex { get; private set; }

        public CurrentSensorViewModel CurrentSensor { get; private set; }

        public int FaultLimitValue
        {
            get => this.faultLimitValue;

            set
            {
                this.Set(ref this.faultLimitValue, value);
                // Every assignment, including those from OnProfileChange and OnOCPEnabledChanged,
                // is queued here; after the throttle it may be sent to the device and is always
                // saved.
                this.faultLimitValuesSubject.OnNext(value);
            }
        }

        public int MaximumFaultValue => MaxFaultValue;

        public int MinimumFaultValue => MinFaultValue;

        public override PSUOCPPageInstance InstanceKey
        {
            get
            {
                PSUOCPPageInstance key = base.InstanceKey;
                // The enum value of the output becomes the page index, so each channel reads and
                // writes its own OCP settings.
                key.PageIndex = (int)this.OutputIndex;
                return key;
            }
        }

        public override void OnProfileChange(string s)
        {
            base.OnProfileChange(s);
            // Assigns through the property rather than the field, so the reloaded limit takes the
            // throttled path: it is sent if OCP is on, and then saved.
            this.FaultLimitValue = this.Services.AppSettings.GetOCPSettings(this.InstanceKey).FaultLimit;
        }

        protected override void OnOCPEnabledChanged(bool value)
        {
            // Any change of the enabled flag resets the limit to the maximum of 40.
            this.FaultLimitValue = MaxFaultValue;
        }

        protected override UniqueIdentifier DoGetUniqueIdentifier()
        {
            UniqueIdentifier id = base.DoGetUniqueIdentifier();
            // For example, output index 0 gives channel number 1 and a Minor of "1".
            id.Minor = this.ChannelNumber.ToString();
            return id;
        }

        protected override PSUOCPSettings CreateOCPSetting()
        {
            PSUOCPSettings setting = base.CreateOCPSetting();
            setting.FaultLimit = this.FaultLimitValue;

            return setting;
        }

        protected override void DoRestoreStateDeviceSpecific(PSUOCPSettings settings)
        {
            if (settings.EnableOCP)
            {
                // Writes the field directly, not the property, so restoring does not emit on the
                // subject and does not trigger a save; the device is updated in the branch below.
                this.faultLimitValue = settings.FaultLimit;
            }
            else
            {
                this.faultLimitValue = MaxFaultValue;
            }

            // When disabled, sends the current OCPEnabled value. When enabled, only the fault
            // limit is sent and no separate enable command goes out.
            if (!settings.EnableOCP)
            {
                this.Device.SetOCPEnabled(this.OutputIndex, this.OCPEnabled);
            }
            else
            {
                this.Device.SetOCPOverCurrentFaultLimit(this.OutputIndex, this.faultLimitValue);
            }
        }

        private void OnSetOCPEnabled(bool value)
        {
            // Enabling sends nothing here; only disabling reaches the device directly, and the
            // state is saved in both cases.
            if (!value)
            {
                this.Device.SetOCPEnabled(this.OutputIndex, value);
            }

            this.SaveState();
        }

        private void OnSetFaultLimit(int value)
        {
            // The limit is sent only while OCP is enabled, but it is saved either way.
            if (this.OCPEnabled)
            {
                this.Device.SetOCPOverCurrentFaultLimit(this.OutputIndex, value);
            }

            this.SaveState();
        }

        private int GetChannelNumber()
        {
            return (int)this.OutputIndex + 1;
        }
    }
}
