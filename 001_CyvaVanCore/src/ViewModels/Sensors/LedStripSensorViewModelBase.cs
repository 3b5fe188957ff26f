/*
 * Keeps two copies of one LED strip's lighting setup. The saved copy is the general settings
 * stored under InstanceKey plus the LedStripGroups list; the dialog copy is DialogLedStripMode,
 * DialogBrightness and DialogLedStripGroups, which the user edits. InternalResetDialogData copies
 * saved into dialog, and InternalSaveDialogData copies dialog back, persists it through
 * AppSettings and then lets each group save its own dialog data. Changing the dialog mode resizes
 * the dialog group list to that mode's part counts, reapplies group modes and names, and shows a
 * warning when it differs from the saved mode. Group edits reach this sensor through
 * IsDirtyChanged, and the device byte data is built only from the saved side.
 */
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Core.Services;
using CyvaVan.Core.Settings;
using CyvaVan.Core.ViewModels.BarbudaAntigua;
using CyvaVan.Core.ViewModels.ProDevices;
using CyvaVan.Core.ViewModels.Sensors.Fans;
using CyvaVan.Core.ViewModels.Sensors.LedStrips;
using CyvaVan.Core.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using CyvaVan.Common;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;

namespace CyvaVan.Core.ViewModels.Sensors
{
    /// <inheritdoc />
    public abstract class LedStripSensorViewModelBase
        : SensorViewModelBase<RgbColor>
    {
        /// <summary>
        /// Localized entries for all seven modes, filled once in the constructor; the base
        /// GenerateModes hands out filtered copies of this list.
        /// </summary>
        protected List<ComboboxItemBase<LedStripMode>> modesCache = new List<ComboboxItemBase<LedStripMode>>();

        /// <summary>
        /// Dialog-side mode and brightness; the saved values stay in generalSettings and are read
        /// through LedStripMode and LedStripBrightness.
        /// </summary>
        private LedStripMode dialogLedStripMode;
        private Int32 dialogBrightness;
        /// <summary>
        /// Saved groups; after a save or reset the dialog list holds the same instances, because
        /// items are copied by reference.
        /// </summary>
        private SyncedWithPoolSensorCollection<LedStripGroupViewModel> ledStripGroups;
        private SyncedWithPoolSensorCollection<LedStripGroupViewModel> dialogLedStripGroups;
        private Int32 ledStripIndex;
        private Boolean isDirty;
        /// <summary>
        /// Stored under InstanceKey; InternalSaveDialogData changes this same object before
        /// persisting it.
        /// </summary>
        private LedStripGeneralSettings generalSettings;

        /// <inheritdoc />
        public LedStripSensorViewModelBase(DeviceViewModelBase parentDevice, String sensorName, IAppCommonServices appServices, Int32 ledStripIndex, int orderNumber)
            : base(parentDevice, String.Empty, sensorName, appServices, orderNumber)
        {
            this.ledStripIndex = ledStripIndex;

            this.ledStripGroups = new SyncedWithPoolSensorCollection<LedStripGroupViewModel>();
            this.dialogLedStripGroups = new SyncedWithPoolSensorCollection<LedStripGroupViewModel>();

            // When nothing is stored for this key, defaults are used but not written, so
            // HasUnsavedProfileSettings reports true until a save.
            generalSettings = AppServices.AppSettings.GetLedStripGeneralSettings(InstanceKey) ?? GetDefaultGeneralSettings();
            for (Int32 i = 0; i < generalSettings.StripGroupIdentifiers.Count; i++)
            {
                // Each stored identifier becomes a group whose list position is its index.
                var ledStripGroup = new LedStripGroupViewModel(parentDevice, this, generalSettings.StripGroupIdentifiers[i],
                    OriginalSensorName, appServices, i);
                // Group edits raise the strip's dirty flag through OnIsDirtyChanged.
                ledStripGroup.IsDirtyChanged += OnIsDirtyChanged;
                LedStripGroups.Add(ledStripGroup);
            }
            AddCommand = new RelayCommand(Add);
            RemoveCommand = new RelayCommand(Remove);
            // The order of these entries is the order the mode list shows after filtering.
            modesCache.Add(new ComboboxItemBase<LedStripMode>(LedStripMode.ColorShift.ToString(AppServices.StringProvider), LedStripMode.ColorShift));
            modesCache.Add(new ComboboxItemBase<LedStripMode>(LedStripMode.ColorPulse.ToString(AppServices.StringProvider), LedStripMode.ColorPulse));
            modesCache.Add(new ComboboxItemBase<LedStripMode>(LedStripMode.TempColor.ToString(AppServices.StringProvider), LedStripMode.TempColor));
            modesCache.Add(new ComboboxItemBase<LedStripMode>(LedStripMode.StaticColor.ToString(AppServices.StringProvider),LedStripMode.StaticColor));
            modesCache.Add(new ComboboxItemBase<LedStripMode>(LedStripMode.CPULoadColor.ToString(AppServices.StringProvider),LedStripMode.CPULoadColor));
            modesCache.Add(new ComboboxItemBase<LedStripMode>(LedStripMode.MultiLedMultiTempColor.ToString(AppServices.StringProvider), LedStripMode.MultiLedMultiTempColor));
            modesCache.Add(new ComboboxItemBase<LedStripMode>(LedStripMode.Off.ToString(AppServices.StringProvider), LedStripMode.Off));
        }

        public RelayCommand AddCommand { get; private set; }
        public RelayCommand RemoveCommand { get; private set; }

        /// <summary>
        /// Gets selected value
        /// </summary>
        public LedStripGeneralSettings GeneralSettings { get { return generalSettings; } }

        /// <summary>
        /// Gets index value
        /// </summary>
        public Int32 Index { get { return ledStripIndex; } }

        /// <inheritdoc />
        public override GroupSupportType GroupSupportType { get { return GroupSupportType.ReadOnly; } }

        public LedStripMode DialogLedStripMode
        {
            get
            {
                return dialogLedStripMode;
            }
            set
            {
                // Set returns false for an unchanged value, so the chain below runs only on a real
                // change.
                if (Set(ref dialogLedStripMode, value))
                {
                    // Part counts are corrected first, so the mode, notification and name updates
                    // after it act on the final group list.
                    CorrectDialogLedPartsCount();
                    CorrectDialogLedModes();
                    UpdateDialogLedModes();
                    UpdateLedNames();
                    // No warning when the dialog goes back to the saved mode, as it does during
                    // InternalResetDialogData.
                    if (dialogLedStripMode != LedStripMode)
                    {
                        ShowWarning();
                    }
                    IsDirty = true;
                }
            }
        }

        public ProDevicePlaybackMode PlaybackMode
        {
            get
            {
                // Static and multi-temperature colors are played by software; every other mode,
                // Off included, by hardware.
                return dialogLedStripMode == LedStripMode.StaticColor || dialogLedStripMode == LedStripMode.MultiLedMultiTempColor ? ProDevicePlaybackMode.Software : ProDevicePlaybackMode.Hardware;
            }
        }

        public ObservableCollection<LedStripGroupViewModel> LedStripGroups { get { return ledStripGroups.Collection; } }

        public ObservableCollection<LedStripGroupViewModel> DialogLedStripGroups { get { return dialogLedStripGroups.Collection; } }

        public virtual List<LedStripGroup> GetNativeLedStripGroups()
        {
            // Built from the dialog groups, so unsaved edits are included.
            return dialogLedStripGroups.Collection.Select(g => g.ToLedStripGroup()).ToList();
        }

        public LedStripMode LedStripMode
        {
            get
            {
                // Saved mode, not the dialog one; it changes only when InternalSaveDialogData
                // writes generalSettings.
                return GeneralSettings.LedStripMode;
            }
        }

        public Int32 LedStripBrightness
        {
            get
            {
                return GeneralSettings.Brightness;
            }
        }

        public Int32 DialogBrightness
        {
            get
            {
                return dialogBrightness;
            }
            set
            {
                if (Set(ref dialogBrightness, value))
                {
                    IsDirty = true;
                }
            }
        }

        public List<ComboboxItemBase<LedStripMode>> Modes
        {
            get
            {
                // Each read builds a new list filtered by the parent's protocol.
                return GenerateModes();
            }
        }

        /// <inheritdoc />
        public override ISensorViewModel GetDefaultGroup()
        {
            return GetCpuTemp();
        }

        /// <inheritdoc />
        public override Boolean HasUnsavedProfileSettings()
        {
            // Also true while defaults are in use because nothing is stored yet for InstanceKey.
            return base.HasUnsavedProfileSettings() || AppServices.AppSettings.GetLedStripGeneralSettings(InstanceKey) == null;
        }

        public void UpdateValue()
        {
            ResetDialogData();
        }

        public Boolean SettingsIsObsolete
        {
            get
            {
                // Multi-LED multi-temperature mode chosen while only one saved group exists.
                return DialogLedStripMode == LedStripMode.MultiLedMultiTempColor && LedStripGroups.Count == 1;
            }
        }

        public Boolean CorrectObsoleteSettings()
        {
            Boolean result = false;
            if (SettingsIsObsolete)
            {
                // Copies group 0's parameters into groups 1 up to the mode's creation count minus
                // one; the result is true only if at least one copy ran, so a creation count of 1
                // or less returns false.
                for (Int32 i = 1; i < LedStripModeHelper.GetLedPartCreationCount(DialogLedStripMode); i++)
                {
                    LedStripChannelController.CopyParameters(DialogLedStripGroups[0], DialogLedStripGroups[i]);
                    result = true;
                }
            }
            return result;
        }

        public virtual event EventHandler<Boolean> IsDirtyChanged;

        /// <summary>
        /// Gets or sets if value is dirty
        /// </summary>
        public Boolean IsDirty
        {
            get
            {
                return isDirty;
            }
            set
            {
                // OR-ing with the current value makes the flag one-way: assigning false never
                // clears it.
                Set(ref isDirty, value | isDirty);
                // Fires on every assignment with the resulting value, even when the flag was
                // already true.
                if (IsDirtyChanged != null)
                {
                    IsDirtyChanged(this, IsDirty);
                }
            }
        }

        protected void OnIsDirtyChanged(object sender, Boolean value)
        {
            // A group reporting false leaves the strip flag as it is.
            IsDirty |= value;
        }

        internal virtual Byte[] CreateLedCommunicationData()
        {
            // Uses the saved settings and the saved groups' current settings, so unsaved dialog
            // edits are not included.
            return ProDeviceCommunicationDataHelper.CreateLedCommunicationDataFromSettings(GeneralSettings, LedStripGroups.Select(sp=>sp.CurrentSettings.StripGroup).ToList());
        }

        protected virtual LedStripGeneralSettings GetDefaultGeneralSettings()
        {
            return LedStripGeneralSettings.CreateDefault(InstanceKey, Index);
        }

        protected virtual List<ComboboxItemBase<LedStripMode>> GenerateModes()
        {
            // Requires the parent to be a BarbudaAntiguaLedDeviceViewModelBase; otherwise the cast
            // yields null and reading Protocol throws.
            var proDeviceProtocol = ((ParentDevice as BarbudaAntiguaLedDeviceViewModelBase).Protocol);

            // VerP02 or newer gets all seven modes; VerP01 gets ColorShift, ColorPulse, TempColor
            // and Off; older protocols also lose TempColor, leaving three.
            if (proDeviceProtocol >= ProDeviceProtocol.VerP02)
            {
                return modesCache.ToList();
            }
            else if (proDeviceProtocol >= ProDeviceProtocol.VerP01)
            {
                return modesCache.Where(m => m.Value != LedStripMode.StaticColor && m.Value != LedStripMode.MultiLedMultiTempColor && m.Value != LedStripMode.CPULoadColor).ToList();
            }

            return modesCache.Where(m => m.Value != LedStripMode.TempColor && m.Value != LedStripMode.StaticColor && m.Value != LedStripMode.MultiLedMultiTempColor && m.Value != LedStripMode.CPULoadColor).ToList();

        }

        /// <inheritdoc />
        protected override void InternalSaveDialogData()
        {
            base.InternalSaveDialogData();
            // Groups are swapped only when the lists differ in count, order or instance;
            // afterwards the saved list holds the same objects as the dialog list.
            if (!CheckSame(DialogLedStripGroups, LedStripGroups))
            {
                LedStripGroups.ClearAll();
                foreach (var item in DialogLedStripGroups)
                {
                    LedStripGroups.Add(item);
                }
            }
            generalSettings.LedStripMode = DialogLedStripMode;
            generalSettings.StripGroupIdentifiers = DialogLedStripGroups.Select(sp => sp.Identifier).ToList();
            // Narrowed to a byte, so in an unchecked context 300 would be stored as 44.
            generalSettings.Brightness = (Byte)DialogBrightness;
            // Settings are persisted before the groups save their own dialog data.
            AppServices.AppSettings.SaveLedStripGeneralSettings(generalSettings);
            foreach (var ledGroup in DialogLedStripGroups)
            {
                ledGroup.SaveDialogData();
            }
        }

        internal void Remove(LedStripGroupViewModel dialogMainPart)
        {
            var group = DialogLedStripGroups;
            var channelGroup = group.Where(p => LedStripGroupModeProvider.IsChannelMode(p.DialogLedStripGroupMode)).Take(1).ToList();
            // In multi-temperature mode, or when any group is in a channel mode, removing one
            // group removes them all.
            if (DialogLedStripMode == LedStripMode.MultiLedMultiTempColor || channelGroup.Any())
            {
                for (int i = group.Count - 1; i >= 0; i--)
                {
                    group.RemoveAt(i);
                }
            }
            else
            {
                Int32 index = -1;
                // Groups after the removed one move their DialogIndex down by one: removing
                // position 1 of four gives the groups at 2 and 3 indexes 1 and 2. If the part is
                // not in the list, index stays -1 and nothing is renumbered.
                for (int i = 0; i < group.Count; i++)
                {
                    if (index > -1)
                    {
                        group[i].DialogIndex = (Byte)(i - 1);
                    }
                    else if (group[i].Equals(dialogMainPart))
                    {
                        index = i;
                    }
                }
                group.Remove(dialogMainPart);
                // index is the removed position, used to choose the next main part.
                SetDialogMainPartAfterRemove(index, dialogMainPart);
            }
            // An empty list switches the dialog mode to Off; if it was not already Off, the setter
            // resizes, renames and marks dirty itself.
            if (group.Count == 0)
            {
                DialogLedStripMode = LedStripMode.Off;
                return;
            }
            UpdateLedNames();
        }

        internal virtual void ParseDirectColors(RgbColor[] data)
        {
            Int32 offset = 0;
            // Each group reads its share of the color array starting at offset and returns where
            // the next group starts; the loop runs over a snapshot of the list.
            foreach (var ledGroup in DialogLedStripGroups.ToList())
            {
                offset = ledGroup.ParseDirectColors(data, offset);
            }
        }

        protected virtual void SetDialogMainPartAfterRemove(Int32 id, LedStripGroupViewModel removed)
        {
            var barbudaAntiguaViewModel = ParentDevice as BarbudaAntiguaLedDeviceViewModelBase;
            // Acts only when the removed group was the parent's dialog main part.
            if (barbudaAntiguaViewModel != null && barbudaAntiguaViewModel.DialogMainPart == removed)
            {
                var group = DialogLedStripGroups;
                // The item that moved into the removed position becomes main, or the new last item
                // when the last one was removed: removing position 3 of four gives id 3 with count
                // 3, so position 2 is chosen; an empty list leaves none.
                if (id >= 0 && id < group.Count)
                {
                    barbudaAntiguaViewModel.DialogMainPart = group[id];
                }
                else if (group.Count > 0 && id >= group.Count)
                {
                    barbudaAntiguaViewModel.DialogMainPart = group[group.Count - 1];
                }
                else
                {
                    barbudaAntiguaViewModel.DialogMainPart = null;
                }
            }
        }

        /// <inheritdoc />
        protected override void InternalResetDialogData()
        {
            base.InternalResetDialogData();
            // Assigning the saved mode runs the setter chain against the current dialog groups,
            // before those groups are replaced below.
            DialogLedStripMode = LedStripMode;
            DialogBrightness = LedStripBrightness;

            if (!CheckSame(DialogLedStripGroups, LedStripGroups))
            {
                DialogLedStripGroups.ClearAll();
                foreach(var item in LedStripGroups)
                {
                    DialogLedStripGroups.Add(item);
                }
                // Counts are corrected again because the mode setter above ran on the old dialog
                // list.
                CorrectDialogLedPartsCount();
            }
            
            foreach (var ledStripGroup in DialogLedStripGroups)
            {
                ledStripGroup.ResetDialogData();
            }
        }

        protected void ShowWarning()
        {
            // Runs on a pool thread that blocks on the UI dispatcher, so the caller does not wait
            // for the warning; the service receives this sensor's unique identifier as text.
            Task.Run(()=>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    BarbudaAntiguaWarningService.Instance.ShowWarning(GetUniqueIdentifier().ToString());
                });
            });
        }

        private Boolean CheckSame(ObservableCollection<LedStripGroupViewModel> first, ObservableCollection<LedStripGroupViewModel> second)
        {
            // Equal only with the same count and the same instances in the same order; distinct
            // groups with equal values count as different.
            if (first.Count != second.Count)
            {
                return false;
            }
            for (int i = 0; i < first.Count; i++)
            {
                if (!ReferenceEquals(first[i], second[i]))
                {
                    return false;
                }
            }

            return true;
        }

        private void Add()
        {
            // The identifier comes from the current clock ticks.
            var item = CreateItem();
            DialogLedStripGroups.Add(item);
            if (this.ParentDevice is BarbudaAntiguaLedDeviceViewModelBase)
            {
                (this.ParentDevice as BarbudaAntiguaLedDeviceViewModelBase).SelectItem(item);
            }
            IsDirty = true;
        }

        private LedStripGroupViewModel CreateItem()
        {
            return CreateItem(DateTime.Now.Ticks.ToString());
        }

        private LedStripGroupViewModel CreateItem(String identifier)
        {
            // The new group's index is the current dialog count, narrowed to a byte.
            var item = new LedStripGroupViewModel(this.ParentDevice, this, identifier, OriginalSensorName, AppServices, (Byte)DialogLedStripGroups.Count);
            item.DialogViewName = item.GetActualName();
            // If any dialog group is in a channel mode, the first such group's parameters are
            // copied into the new one. Otherwise, in TempColor mode on VerP01 or newer, the new
            // group starts in Pump_Normal_2 and saves that at once.
            var channelGroup = DialogLedStripGroups.Where(p => LedStripGroupModeProvider.IsChannelMode(p.DialogLedStripGroupMode)).Take(1).ToList();
            if (channelGroup.Any())
            {
                LedStripChannelController.CopyParameters(channelGroup[0], item);
            }
            else if(DialogLedStripMode == LedStripMode.TempColor && ParentDevice is BarbudaAntiguaLedDeviceViewModelBase && (ParentDevice as BarbudaAntiguaLedDeviceViewModelBase).Protocol >= ProDeviceProtocol.VerP01)
            {
                item.DialogLedStripGroupMode = LedStripGroupMode.Pump_Normal_2;
                item.SaveDialogData();
            }
            item.IsDirtyChanged += OnIsDirtyChanged;
            return item;
        }

        private void CorrectDialogLedPartsCount()
        {
            // This mode keeps its group list unchanged.
            if (DialogLedStripMode == LedStripMode.TempColorLiquidNvidiaLed)
            {
                return;
            }
            var min = LedStripModeHelper.GetLedPartCount(DialogLedStripMode);
            var max = LedStripModeHelper.GetLedPartCreationCount(DialogLedStripMode);

            // Surplus groups are removed from the end down to the minimum, then new ones are added
            // up to the creation count: with five groups, a minimum of 2 and a creation count of
            // 4, three are removed and two are added.
            ShrinkDialogLedGroups(min);
            CreateDialogLedGroups(max);
            // Lets the parent choose a selected item after the list changed.
            if (ParentDevice is BarbudaAntiguaLedDeviceViewModelBase)
            {
                (ParentDevice as BarbudaAntiguaLedDeviceViewModelBase).SelectFirstOrExistItem(this);
            }
        }

        private void ShrinkDialogLedGroups(int min)
        {
            for (int i = DialogLedStripGroups.Count; i > min; i--)
            {
                DialogLedStripGroups.RemoveAt(i - 1);
                IsDirty = true;
            }
        }

        private void CreateDialogLedGroups(int max)
        {
            // Identifiers start at the current ticks and increase by one, so groups made in one
            // call get distinct identifiers even if the clock has not moved.
            var uid = DateTime.Now.Ticks;
            for (int i = DialogLedStripGroups.Count; i < max; i++)
            {
                DialogLedStripGroups.Add(CreateItem(uid.ToString()));
                uid++;
                IsDirty = true;
            }
        }

        private void CorrectDialogLedModes()
        {
            if(DialogLedStripMode != LedStripMode.Off)
            {
                foreach (var ledStripGroup in DialogLedStripGroups)
                {
                    // Assigning each group its own mode runs that property's setter again after
                    // the strip mode changed; this is skipped when the strip is Off.
                    ledStripGroup.DialogLedStripGroupMode = ledStripGroup.DialogLedStripGroupMode;
                }
            }
        }

        private void UpdateDialogLedModes()
        {
            foreach (var ledStripGroup in DialogLedStripGroups)
            {
                // Raises a change notification for each group's mode so bound views read it again.
                ledStripGroup.RaisePropertyChanged(() => ledStripGroup.DialogLedStripGroupMode);
            }
        }

        private void Remove()
        {
            if (DialogLedStripGroups != null && DialogLedStripGroups.Count > 0)
            {
                // Removes the last dialog group through Remove(part), which in linked modes clears
                // every group.
                Remove(DialogLedStripGroups[(DialogLedStripGroups.Count - 1)]);
                IsDirty = true;
            }
        }

        private void UpdateLedNames()
        {
            foreach (var ledStripGroup in DialogLedStripGroups)
            {
                // Refreshes each group's shown name from GetActualName after the list or the mode
                // changes.
                ledStripGroup.DialogViewName = ledStripGroup.GetActualName();
            }
        }
    }
}
