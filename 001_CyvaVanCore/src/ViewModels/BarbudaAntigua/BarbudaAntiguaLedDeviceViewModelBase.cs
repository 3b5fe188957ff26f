using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using CyvaVan.Common;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.LedEffects.ProDevices;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Interfaces;
using CyvaVan.Core.ViewModels.ModalDialog;
using CyvaVan.Core.ViewModels.ProDevices;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using GalaSoft.MvvmLight.Command;

namespace CyvaVan.Core.ViewModels.BarbudaAntigua
{
  /// <summary>
  /// Base view model for a device with exactly two LED strips. Led1 and Led2 are assumed set by the
  /// derived class before save, cancel, send or PlaybackModes are used, since those dereference
  /// both without null checks.
  /// </summary>
  public abstract class BarbudaAntiguaLedDeviceViewModelBase : ExpandableDeviceViewModelBase, IReactProfileChanging, ICancellable
  {
    private const string LedsKey = "Leds";

    /// <summary>
    /// Services
    /// </summary>
    protected readonly IAppCommonServices Services;

    /// <summary>
    /// Effects controller
    /// </summary>
    protected readonly ProDevicesUILedEffectController effectsController;

    /// <summary>
    /// First  LED strip
    /// </summary>
    private LedStripSensorViewModelBase led1;

    /// <summary>
    /// Second LED strip
    /// </summary>
    private LedStripSensorViewModelBase led2;

    /// <summary>
    /// Active item for edit
    /// </summary>
    private LedStripGroupViewModel dialogMainPart;

    /// <summary>
    /// The protocol
    /// </summary>
    private ProDeviceProtocol protocol;

    /// <summary>
    /// True if dirty
    /// </summary>
    protected bool isDirty;

    /// <summary>
    /// Initializes a new instance of the <see cref="BarbudaAntiguaLedDeviceViewModelBase" /> class.
    /// </summary>
    /// <param name="instance">The instance.</param>
    /// <param name="appCommonServices">App common services.</param>
    /// <param name="factory">The factory.</param>
    protected BarbudaAntiguaLedDeviceViewModelBase(DeviceInstance instance, IAppCommonServices appCommonServices, SensorViewModelFactory factory)
      : base(instance, appCommonServices)
    {
      this.Services = appCommonServices;

      SaveCommand = new RelayCommand(this.Save, this.CanSave);
      CancelCommand = new RelayCommand(this.Cancel, this.CanCancel);
      RemoveCommand = new RelayCommand(this.Remove, this.CanRemove);

      // Create a control led effect instance
      this.effectsController = new ProDevicesUILedEffectController(this, this.Services);

      // Only frames whose data belongs to this device reach OnDeviceLedFrame; they feed the live
      // mimic preview when nothing is being edited.
      this.Services.DataService.LedColorReceived.Where(this.IsThisDeviceData)
                                                .Subscribe(this.OnDeviceLedFrame);

      // This instruction is delayed to allow the Properties member to be valued with deserialized values.
      Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(this.CorrectObsoleteSettings));
    }

    #region Destructor

    /// <summary>
    /// Finalizes an instance of the <see cref="BarbudaAntiguaLedDeviceViewModelBase"/> class.
    /// </summary>
    ~BarbudaAntiguaLedDeviceViewModelBase()
    {
      // The finalizer runs on the finalizer thread, so the effects controller is stopped there
      // only if nothing disposed it earlier.
      this.effectsController.Dispose();
    }
    #endregion

    /// <summary>
    /// Save settings
    /// </summary>
    public ICommand SaveCommand { get; private set; }

    /// <summary>
    /// Cancel changes
    /// </summary>
    public RelayCommand CancelCommand { get; set; }

    /// <summary>
    /// Delete backup for Reset option
    /// </summary>
    public RelayCommand RemoveCommand { get; private set; }

    /// <summary>
    /// Gets or sets the protocol.
    /// </summary>
    /// <value>The protocol.</value>
    public ProDeviceProtocol Protocol
    {
      get { return this.protocol; }
      set { this.Set(ref this.protocol, value); }
    }

    /// <summary>
    /// Do we have insert number in title?
    /// </summary>
    protected override bool UseNumberInTitle => true;

    public LedStripSensorViewModelBase Led1
    {
      get { return this.led1; }
      protected set { this.led1 = value; }
    }

    public LedStripSensorViewModelBase Led2
    {
      get { return this.led2; }
      protected set { this.led2 = value; }
    }

    /// <summary>Gets the playback modes.</summary>
    public virtual IEnumerable<ProDevicePlaybackMode> PlaybackModes => new List<ProDevicePlaybackMode>() { this.Led1.PlaybackMode, this.Led2.PlaybackMode };

    /// <summary>
    /// Active item for edit
    /// </summary>
    public LedStripGroupViewModel DialogMainPart
    {
      get { return this.dialogMainPart; }
      set
      {
        this.Set(ref this.dialogMainPart, value);
        this.RemoveCommand.RaiseCanExecuteChanged();
      }
    }

    /// <summary>
    /// True if settings were changed and not saved
    /// </summary>
    public bool IsDirty
    {
      get { return this.isDirty; }
      set
      {
        // Any change to dirtiness cancels a pending turn-off timer, then either restarts the
        // preview or stops it, depending on the mimic setting.
        this.Set(ref this.isDirty, value);
        this.effectsController.ReleaseTurnOffTimer();

        if (this.Services.AppSettings.ClinkSettings.EnableMimicAnimation)
        {
          // With force false this starts the animation only when the new value is true; setting
          // false with mimic enabled leaves the controller as it was.
          this.StartEffectController(false);
          return;
        }

        this.effectsController.Stop();
      }
    }

    /// <summary>
    /// This method is triggerd by DeviceNotificationSubscription
    /// </summary>
    /// <param name="s">The profile name</param>
    public virtual void OnProfileChange(string s)
    {
      this.SendControlSettings();
    }

    /// <summary>
    /// Selects the item. Will triggered by linkItem Expand Command
    /// </summary>
    /// <param name="part">The part.</param>
    public void SelectItem(LedStripGroupViewModel part)
    {
      this.DialogMainPart = part;
    }

    /// <summary>
    /// Will check if any of the controller has a selected unit, and will set the first available if not set
    /// </summary>
    /// <param name="led">The led to check</param>
    public void SelectFirstOrExistItem(LedStripSensorViewModelBase led)
    {
      // The led argument is not used; when the current selection no longer belongs to either
      // strip, the search always starts from Led1.
      if (this.GetActualViewModel(this.DialogMainPart) == null)
      {
        this.SelectFirstItem(this.led1, false);
      }
    }

    /// <summary>
    /// Selects the first available element in the LED strip.
    /// </summary>
    /// <param name="led">The led to check</param>
    /// <param name="selectChannel">If true, we will select other channels</param>
    public virtual void SelectFirstItem(LedStripSensorViewModelBase led, bool selectChannel)
    {
      if (led != null && led.DialogLedStripGroups.Count > 0)
      {
        this.DialogMainPart = led.DialogLedStripGroups[0];
        return;
      }

      // Falls back to the other strips in order Led1 then Led2, skipping the strip already tried;
      // if no strip has groups the selection is cleared, which also disables Remove.
      if (this.led1 != null && led != this.led1 && this.led1.DialogLedStripGroups.Count > 0)
      {
        this.DialogMainPart = this.led1.DialogLedStripGroups[0];
        return;
      }

      if (this.led2 != null && led != this.led2 && this.led2.DialogLedStripGroups.Count > 0)
      {
        this.DialogMainPart = this.led2.DialogLedStripGroups[0];
        return;
      }

      this.DialogMainPart = null;
    }

    /// <summary>
    /// Update value of LED
    /// </summary>
    /// <param name="led">LED</param>
    internal void UpdateLedState(LedStripSensorViewModelBase led)
    {
      led.UpdateValue();
    }

    /// <summary>
    /// This is an override for Expandable to allow passing parameter to <see cref="M:CyvaVan.Core.ViewModels.BarbudaAntigua.BarbudaAntiguaLedDeviceViewModelBase.Expand(System.Object)"/>
    /// </summary>
    /// <param name="parameter">Portion of UI that should be expanded.</param>
    protected override void ExpandParametrized(object parameter)
    {
      if (parameter is LedStripGroupViewModel)
      {
        this.DialogMainPart = parameter as LedStripGroupViewModel;
      }

      base.ExpandParametrized(parameter);
    }

    /// <summary>
    /// Sends the control settings.
    /// If LED is changed - send data to controller
    /// </summary>
    protected virtual void SendControlSettings()
    {
      byte[] led1Data = this.led1.CreateLedCommunicationData();
      byte[] led2Data = this.led2.CreateLedCommunicationData();

      // The controller expects both strips in one buffer, Led1 first. For example 12 bytes for
      // Led1 and 9 for Led2 give 21 bytes, Led2 starting at offset 12.
      byte[] concatData = new byte[led1Data.Length + led2Data.Length];
      System.Buffer.BlockCopy(led1Data, 0, concatData, 0, led1Data.Length);
      System.Buffer.BlockCopy(led2Data, 0, concatData, led1Data.Length, led2Data.Length);

      this.Services.DataService.SendControlData(this.PrepareCommunicationData(concatData));

      // After unsaved edits are pushed, a timer is armed so the preview does not stay on
      // indefinitely.
      if (this.IsDirty)
      {
        this.effectsController.SetupTurnOffTimer();
      }
    }

    /// <summary>
    /// Save current settings
    /// </summary>
    private void Save()
    {
      this.led1.SaveWithNotification();
      this.led2.SaveWithNotification();

      // Strips are saved first so the data sent reflects the saved state.
      this.SendControlSettings();
    }

    /// <summary>
    /// Check if Save can be executed
    /// </summary>
    /// <returns>True if can</returns>
    protected virtual bool CanSave()
    {
      return true;
    }

    /// <summary>
    /// Cancel all changes
    /// </summary>
    private void Cancel()
    {
      // Dialog data is reverted before reselecting, because the reverted group lists may no longer
      // contain the selected part.
      this.led1.ResetDialogData();
      this.led2.ResetDialogData();

      this.SelectFirstOrExistItem(this.led1);
      this.IsDirty = false;

      // When both strips play in software mode the device drives the colours itself, so the local
      // preview animation is stopped.
      if (this.PlaybackModes.All(m => m == ProDevicePlaybackMode.Software))
      {
        this.effectsController.Stop();
      }
    }

    /// <summary>
    /// Check if Cancel can be executed
    /// </summary>
    /// <returns>True of cancel can be executed</returns>
    protected virtual bool CanCancel()
    {
      return true;
    }

    /// <summary>
    /// Removes the current item.
    /// </summary>
    private void Remove()
    {
      var viewModel = this.GetActualViewModel(this.DialogMainPart);
      if (viewModel != null)
      {
        viewModel.Remove(this.DialogMainPart);
        this.IsDirty = true;
      }
    }

    /// <summary>
    /// Check if Remove can be executed
    /// </summary>
    /// <returns>True if can</returns>
    protected virtual bool CanRemove()
    {
      // Removing a group is blocked when the owning strip is turned off.
      return this.DialogMainPart != null && this.DialogMainPart.ParentViewModel.DialogLedStripMode != LedStripMode.Off;
    }

    /// <summary>
    /// Since LedStripGroupViewModel is the same for a single and a dual fan, we need to get actual view model from the part
    /// </summary>
    /// <param name="part">The part.</param>
    /// <returns>The actual view model or null if not found.</returns>
    protected virtual LedStripSensorViewModelBase GetActualViewModel(LedStripGroupViewModel part)
    {
      if (part == null)
      {
        return null;
      }

      // A group can belong to either strip, so ownership is found by membership; Led1 wins if the
      // same group were in both.
      if (this.led1 != null && this.led1.DialogLedStripGroups.Contains(part))
      {
        return this.led1;
      }

      if (this.led2 != null && this.led2.DialogLedStripGroups.Contains(part))
      {
        return this.led2;
      }

      return null;
    }

    /// <summary>
    /// Verifies the protokol compatibility.
    /// </summary>
    /// <returns>The protocol compatibility state. (true, if the all devices are compatible, otherwise false)</returns>
    public bool VerifyProtocolCompatibility()
    {
      // The list is sorted by protocol and includes this device whenever any peer differs, so the
      // warning comes from the lowest-protocol device.
      List<BarbudaAntiguaLedDeviceViewModelBase> incompatibleDevices = this.GetIncompatibleDevices();

      if (incompatibleDevices.Count > 0)
      {
        incompatibleDevices.First().ShowProtocolCompatibilityWarning();

        return false;
      }

      return true;
    }

    /// <summary>
    /// Parse device data (mimic)
    /// </summary>
    /// <param name="data">Device data</param>
    internal virtual void ParseDirectColors(DeviceCommunicationData data)
    {
      ProDeviceLedStripIndexType ledStripIndex = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceLedStripIndexType>(data.DevicePathToken);
      // Any index other than LedStrip1 is treated as the second strip.
      LedStripSensorViewModelBase ledStrip = ledStripIndex == ProDeviceLedStripIndexType.Index0 ? this.Led1 : this.Led2;
      if (ledStrip.PlaybackMode == ProDevicePlaybackMode.Software)
      {
        if (data.Data != null && data.Data.Length > 0)
        {
          // Three bytes per LED in R, G, B order; trailing bytes that do not make a full triple
          // are dropped, e.g. 10 bytes give 3 colours.
          RgbColor[] led1Colors = new RgbColor[data.Data.Length / 3];

          for (int i = 0, j = 0; i < led1Colors.Length; i++)
          {
            led1Colors[i] = new RgbColor(
              data.Data[j++],
              data.Data[j++],
              data.Data[j++]);
          }

          ledStrip.ParseDirectColors(led1Colors);
        }
      }
    }

    /// <summary>
    /// Gets the incompatible devices.
    /// </summary>
    /// <returns>The incompatible devices list, empty list if not found</returns>
    protected List<BarbudaAntiguaLedDeviceViewModelBase> GetIncompatibleDevices()
    {
      var incompatibleDevices = new List<BarbudaAntiguaLedDeviceViewModelBase>();
      var devices = this.Services?.DevicesPool?.Devices;

      if (devices != null)
      {

          var filtered = devices.Where(d => d is BarbudaAntiguaLedDeviceViewModelBase).Cast<BarbudaAntiguaLedDeviceViewModelBase>();

          foreach (BarbudaAntiguaLedDeviceViewModelBase device in filtered)
          {
            // This device is in the pool too and matches its own protocol, so it is never added
            // here; it is appended only below.
            if (BarbudaAntiguaLedDeviceViewModelBase.IsProtocolCompatible(this, device)==false)
            {
              incompatibleDevices.Add(device);
            }
          }

          if (incompatibleDevices.Count > 0)
          {
            incompatibleDevices.Add(this);
          }
      }

      return incompatibleDevices.OrderBy(o => o.Protocol).ToList();
    }

    /// <summary>
    /// Determines whether protocols are compatible between the instance device and the <c>target</c> device.
    /// </summary>
    /// <param name="source">Source device instance</param>
    /// <param name="target">Target device instance</param>
    /// <returns>True if compatible</returns>
    public static bool IsProtocolCompatible(BarbudaAntiguaLedDeviceViewModelBase source, BarbudaAntiguaLedDeviceViewModelBase target)
    {
      if (source!=null && target!=null)
      {
        // same protocol
        bool compatible = source.Protocol == target.Protocol;

        // Besides equal protocols, an Antigua 0.3 device and a Barbuda 0.4 device are treated as
        // compatible, checked in either argument order.
        if (AntiguaFamilyDefinition.IsMember(source.InstanceKey.DeviceTypeInfo) && BarbudaFamilyDefinition.IsMember(target.InstanceKey.DeviceTypeInfo))
        {
          compatible |= IsProtocolMappingB04A03(source, target);
        }
        else if (BarbudaFamilyDefinition.IsMember(source.InstanceKey.DeviceTypeInfo))
        {
          if (AntiguaFamilyDefinition.IsMember(target.InstanceKey.DeviceTypeInfo))
          {
            compatible |= IsProtocolMappingB04A03(target, source);
          }
        }

        return compatible;
      }

      return false;
    }

    /// <summary>
    /// Determines whether [is_B_0_4_protocol] is mapped to the [is_A_0_3_protocol]
    /// </summary>
    /// <param name="antigua">Antigua instance</param>
    /// <param name="barbuda">Barbuda instance</param>
    /// <returns>True if mapped</returns>
    protected static bool IsProtocolMappingB04A03(BarbudaAntiguaLedDeviceViewModelBase antigua, BarbudaAntiguaLedDeviceViewModelBase barbuda)
    {
      return antigua.Protocol == ProDeviceProtocol.VerP03 && barbuda.Protocol == ProDeviceProtocol.VerP04;
    }

    /// <summary>
    /// Shows the protocol compatibility warning.
    /// </summary>
    protected virtual void ShowProtocolCompatibilityWarning()
    {
    }

    /// <summary>
    /// Message Box for protocol compatibility warning
    /// </summary>
    /// <param name="message">Message</param>
    /// <param name="title">Title</param>
    protected void ShowDialog(string message, string title)
    {
      // Built off the UI thread, then marshalled back with a blocking Invoke because the dialog
      // service must run on the dispatcher thread.
      Task.Run(() =>
      {
        InfoMessageBoxViewModel vm = new InfoMessageBoxViewModel(message, title);

        Application.Current.Dispatcher.Invoke(() =>
        {
          this.Services.DialogService.ShowDialog(InfoMessageBoxViewModel.DialogKey, vm);
        });
      });
    }

    /// <summary>Corrects the obsolete settings.</summary>
    private void CorrectObsoleteSettings()
    {
      // Non-short-circuit | so both strips get their settings corrected even when the first one
      // reports a change.
      if (this.Led1 != null && this.Led2 != null && (this.Led1.CorrectObsoleteSettings() | this.Led2.CorrectObsoleteSettings()))
      {
        // Save pushes the corrected settings to the device; Cancel then reloads dialog data from
        // them and clears the dirty flag.
        this.Save();
        this.Cancel();
      }
    }

    /// <summary>Called when validation status of dialog settings changes.</summary>
    /// <param name="sender">      The sender.</param>
    /// <param name="value">       if set to <c>true</c> [value].</param>
    protected void OnIsDirtyChanged(object sender, bool value)
    {
      // Only raises dirtiness; a false notification never clears it, which is left to Cancel.
      this.IsDirty = this.IsDirty || value;
    }

    /// <summary>
    /// Process device data
    /// </summary>
    /// <param name="data">Device data</param>
    private void OnDeviceLedFrame(DeviceCommunicationData data)
    {
      // Device frames are ignored while editing so the user's pending preview is not overwritten,
      // and for protocols older than Antigua 0.3.
      if (!this.IsDirty && this.Services.AppSettings.ClinkSettings.EnableMimicAnimation && this.Protocol >= ProDeviceProtocol.VerP03)
      {
        this.ParseDirectColors(data);
      }
    }

    /// <summary>
    /// Start LED mimic effect if setting enabled
    /// </summary>
    /// <param name="force">Run effect, off dirtiness</param>
    public void StartEffectController(bool force = false)
    {
      if (this.IsDirty || force)
      {
        //Run light change: the animation 
        this.effectsController.Start(this.OnMimicLedFrame);
      }
    }

    /// <summary>
    /// Triggerd when LED frame is create by effect controller
    /// </summary>
    /// <param name="frame">Led frame</param>
    public virtual void OnMimicLedFrame(ProDeviceColorEffectFrame frame)
    {
      if (this.Services.AppSettings.ClinkSettings.EnableMimicAnimation && this.Protocol >= ProDeviceProtocol.VerP03)
      {
        this.ParseMimicColors(this.Led1, frame.FirstChannel);
        this.ParseMimicColors(this.Led2, frame.SecondChannel);
      }
    }

    /// <summary>
    /// ParseMimicColors
    /// </summary>
    /// <param name="ledStrip">LED strip</param>
    /// <param name="colors">RGB colors</param>
    protected void ParseMimicColors(LedStripSensorViewModelBase ledStrip, RgbColor[] colors)
    {
      // While editing every strip shows the preview; otherwise only hardware-mode strips do, since
      // software-mode strips display frames sent from the device.
      if (this.IsDirty || ledStrip.PlaybackMode == ProDevicePlaybackMode.Hardware)
      {
        ledStrip.ParseDirectColors(colors);
      }
    }

    /// <summary>
    /// Prepares the data to be sent to the device.
    /// </summary>
    /// <param name="data">The data.</param>
    protected abstract DeviceCommunicationData PrepareCommunicationData(byte[] data);
  }
}
