using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.Services;
using CyvaVan.Core.Services.Interfaces;

namespace CyvaVan.Core.ViewModels.ProDevices
{
  public abstract class BaseProFanBootloaderDeviceViewModel : DeviceViewModelBase, IContainsBootloaderVersion, IContainsFirmwareVersion, IBootloaderFirmwareLoad, IFirmwareUpdateable
  {
    /// <summary>
    /// Services
    /// </summary>
    private readonly IAppCommonServices appCommonServices;

    /// <summary>
    /// Bootloader version
    /// </summary>
    private string bootloadeVersion = string.Empty;

    /// <summary>
    /// Subject to track set firmware version
    /// </summary>
    private Subject<string> onSetVersion = new Subject<string>();

    /// <summary>
    /// Firmware available
    /// </summary>
    private string firmwareVersionAvailable = string.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="BaseProFanBootloaderDeviceViewModel"/> class.
    /// </summary>
    /// <param name="instance">Device instance</param>
    /// <param name="services">App services</param>
    protected BaseProFanBootloaderDeviceViewModel(DeviceInstance instance, IAppCommonServices services)
      : base(instance, services)
    {
      this.appCommonServices = services;

      // Bootloader-mode devices get version and update progress through the shared data stream
      // filtered to this device.
      this.appCommonServices.DataService.Data.Where(this.IsThisDeviceData).Subscribe(this.ProcessDeviceData);
    }

    #region Events

    /// <inheritdoc />
    public event EventHandler FirmwareUpdateError;

    /// <inheritdoc />
    public event EventHandler FirmwareLoaded;

    /// <inheritdoc />
    public event EventHandler<int> FirmwareProcess;

    #endregion

    #region Public props

    /// <inheritdoc />
    public string FirmwareVersion
    {
      get
      {
        // A device in bootloader mode reports no running firmware, so a fixed zero version is
        // returned.
        return "0.0.0";
      }
    }

    /// <inheritdoc />
    public string BootloaderVersion
    {
      get { return this.bootloadeVersion; }
      set { this.Set(ref this.bootloadeVersion, value); }
    }

    /// <inheritdoc />
    /// <summary>
    /// Subject to track set firmware version
    /// </summary>
    public IObservable<string> OnSetVersion
    {
      get { return this.onSetVersion; }
    }

    /// <inheritdoc />
    /// <summary>
    /// Firmware version
    /// </summary>
    public string FirmwareVersionAvailable
    {
      get { return this.firmwareVersionAvailable; }
      set
      {
        this.Set(ref this.firmwareVersionAvailable, value);
        // Bindings to "Self" re-evaluate when a new firmware version becomes available.
        this.RaisePropertyChanged("Self");
      }
    }

    #endregion

    /// <summary>
    /// Update device firmware
    /// </summary>
    /// <param name="filePath">New firmware path</param>
    public void UpdateFirmware(string filePath)
    {
      // The file path itself is serialized and sent; the data service performs the transfer.
      DeviceCommunicationData data = new DeviceCommunicationData(
        InstanceKey,
        ProDevicePathTokenParser.Instance.CreateToken(),
        ByteDataSerializer.ConvertToBytes(filePath));

      this.appCommonServices.DataService.SendControlData(data);
    }

    /// <summary>
    /// Process device data
    /// </summary>
    /// <param name="data">Device data</param>
    private void ProcessDeviceData(DeviceCommunicationData data)
    {
      ProDeviceSensorType dataType = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceSensorType>(data.DevicePathToken);
      if (dataType == ProDeviceSensorType.BootloaderVersion)
      {
        this.BootloaderVersion = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
      }

      // One token is parsed both as a sensor type and as an update progress type, so a single
      // packet may match either branch.
      ProDeviceFirmwareUpdateProgressType progressType = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceFirmwareUpdateProgressType>(data.DevicePathToken);
      switch (progressType)
      {
        case ProDeviceFirmwareUpdateProgressType.Percents:
          int process = ByteDataDeserializer.ConvertIntFromBytes(data.Data);
          this.OnFirmwareProcess(process);

          // Progress is a percentage; exactly 100 signals completion, so the loaded event follows
          // the final progress event.
          if (process == 100)
          {
            this.OnFirmwareLoaded();
          }

          break;
        case ProDeviceFirmwareUpdateProgressType.Error:
          this.OnFirmwareUpdateError();
          break;
      }
    }

    #region EventInvokations

    /// <summary>
    /// Access the firmware update error event.
    /// </summary>
    private void OnFirmwareUpdateError()
    {
      var handler = this.FirmwareUpdateError;
      if (handler != null)
      {
        handler(this, new EventArgs());
      }
    }

    /// <summary>
    /// Access the firmware loaded event.
    /// </summary>
    private void OnFirmwareLoaded()
    {
      var handler = this.FirmwareLoaded;
      if (handler != null)
      {
        handler(this, new EventArgs());
      }
    }

    /// <summary>
    /// Access the firmware process event.
    /// </summary>
    /// <param name="process">Update process</param>
    private void OnFirmwareProcess(int process)
    {
      var handler = this.FirmwareProcess;
      if (handler != null)
      {
        handler(this, process);
      }
    }

    #endregion
  }
}
