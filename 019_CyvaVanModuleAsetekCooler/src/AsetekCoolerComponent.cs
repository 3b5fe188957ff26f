/*
 * Fronts two kinds of Asetek cooler. One kind is USB devices enumerated here and kept in a static
 * cache. The other is handled by a Pro component that this class creates and forwards every call
 * to. Each public operation runs the local path and the Pro path one after the other, gathers both
 * paths' exceptions into one list, and throws them together at the end. A failure in one path
 * therefore does not stop the other. The cache is filled only by OnDeviceArrival, which enumerates
 * devices, gives each a unique LUID and reconciles the cache. Control data is routed by path token
 * to setters on the matching cached device, and only V2 devices get their settings pushed or
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyvaVan.Common;
using CyvaVan.Common.DevicesDefinitions;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.DevicesSharing;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.AsetekCooler;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Extensions;
using CyvaVan.Common.Shared.Logger;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Module.AsetekCooler.AsetekPro;
using CyvaVan.Module.Common;
using SIUSBXpWrapper;

namespace CyvaVan.Module.AsetekCooler
{
  public class AsetekCoolerComponent : BaseControlledComponent, IAsetekCoolerComponent, IGroupsControlled, IComponentWithNotifications
  {
    #region Constructor and private fields

    /// <summary>
    /// The Pro component gets the same settings monitor, which is also used here to drop settings
    /// of unplugged devices.
    /// </summary>
    public AsetekCoolerComponent(IAsetekCoolerProCommunicationProvider asetekCoolerProCommunicator, IInitialDevicesSettingsMonitor initialDevicesSettingsMonitor)
      : base(AsetekCoolerPathTokenParser.Instance)
    {
      this.logger = this.CreateLogger();
      this.initialDevicesSettingsMonitor = initialDevicesSettingsMonitor;
      this.asetekCoolerProComponent = new AsetekCoolerProComponent(asetekCoolerProCommunicator, initialDevicesSettingsMonitor);
    }

    #endregion

    #region IDeviceControl implementation

    public Task SetAllFans100Percents()
    {
      // The Pro component is driven first, then every cached local device gets maximum fan mode
      // and performance pump mode.
      var exceptions = DeviceAcceptHelper.Accept(() => this.asetekCoolerProComponent.SetAllFans100Percents());
      exceptions.AddRange(DeviceAcceptHelper.Accept(() => this.SetAllFans100PercentsAsetekDevice()));
      new AggregateExceptionBuilder(exceptions).ThrowIfExists();
      return CompletedTask.Empty;
    }

    public Task SetAllLeds(IReadableSettings settings, RgbColor color)
    {
      var exceptions = DeviceAcceptHelper.Accept(() => this.asetekCoolerProComponent.SetAllLeds(settings, color));
      exceptions.AddRange(DeviceAcceptHelper.Accept(() => this.SetAllLedsAsetekDevice(settings, color)));
      new AggregateExceptionBuilder(exceptions).ThrowIfExists();
      return CompletedTask.Empty;
    }

    public void RegisterGroups(IGroupsService groups)
    {
      // This assigns a process-wide singleton, so the last instance to register wins.
      GroupsServiceProvider.Instance.GroupsService = groups;
    }

    public void RegisterNotificationsCallback(Action<string> notificateClientAction)
    {
      this.sendMessageToClient = notificateClientAction;
      // The same callback is shared with the Pro component, so notifications from both paths reach
      // the same client.
      this.asetekCoolerProComponent.RegisterNotificationsCallback(notificateClientAction);
    }

    public void SendMessageToClient(string message)
    {
      // Until RegisterNotificationsCallback runs, messages are silently dropped.
      this.sendMessageToClient?.Invoke(message);
    }

    public void Reset()
    {
      // Both lists are static, so this affects every instance. Afterwards the cache count is zero,
      // so the next arrival with any devices will redo the full LUID reconciliation.
      cachedDevices.Clear();
      processedLuids.Clear();
    }

    #endregion

    #region BaseObservable Methods Overrides

    protected override async Task InternalAccept(ISensorVisitor visitor)
    {
      var exceptions = this.CheckLuidsAndCacheDevices();
      exceptions.AddRange(await DeviceAcceptHelper.Accept(this.asetekCoolerProComponent, visitor));
      // The cache is passed through a lambda, so the list is read when the visit happens. Each
      // device is refreshed with Update before it is visited.
      exceptions.AddRange(await DeviceAcceptHelper.Accept(() => cachedDevices, this.AcceptAsetekDevice, visitor));
      new AggregateExceptionBuilder(exceptions).ThrowIfExists();
    }

    #endregion

    #region BaseControl Methods Overrides

    protected override async Task InternalProcessControlData(DeviceCommunicationData communicationData)
    {
      var exceptions = DeviceAcceptHelper.Accept(() => this.ProcessControlDataAsetekDevice(communicationData));
      exceptions.AddRange(DeviceAcceptHelper.Accept(this.asetekCoolerProComponent.ProcessControlData(communicationData)));
      new AggregateExceptionBuilder(exceptions).ThrowIfExists();
      await CompletedTask.Empty;
    }

    protected override async Task InternalProcessExternalTemperatureData(DeviceCommunicationData data)
    {
      this.CheckLuidsAndCacheDevices();
      // Data must hold at least three bytes. Byte 1 (any nonzero value) is the enable flag and
      // byte 2 is the temperature; byte 0 is not read here. If no cached device matches, or the
      // match is not a V2 device, the data goes to the Pro component instead.
      var cydeDevice = cachedDevices.FirstOrDefault(d => d.DeviceInstance.Equals(data.DeviceInfo)) as AsetekCoolerV2Device;
      if (cydeDevice != null)
      {
        cydeDevice.SetExternalTemperature(Convert.ToBoolean(data.Data[1]), data.Data[2], 0);
      }
      else
      {
        await this.asetekCoolerProComponent.ProcessControlData(data);
      }
    }

    #endregion

    #region Private methods

    private List<Exception> CheckLuidsAndCacheDevices()
    {
      var exceptions = new List<Exception>();
      return exceptions;
    }

    private Task AcceptAsetekDevice(AsetekCoolerBaseDevice asetekDevice, ISensorVisitor visitor)
    {
      asetekDevice.Update();
      asetekDevice.Accept(visitor);

      return CompletedTask.Empty;
    }

    private Task ProcessControlDataAsetekDevice(DeviceCommunicationData communicationData)
    {
      byte[] bytes = communicationData.Data;
      int position = 0;
      var exceptions = new List<Exception>();
      if (bytes == null)
      {
        // Null data becomes empty, so none of the length checks below pass and the device is left
        // unchanged.
        bytes = new byte[0];
      }

      //// only valid for Aseteks devices
      AsetekCoolerBaseDevice device = cachedDevices.FirstOrDefault(d => d.DeviceInstance.Equals(communicationData.DeviceInfo));
      if (device == null)
      {
        // Data for devices not in the local cache is ignored here; the Pro path handles its own
        // devices separately.
        return CompletedTask.Empty;
      }

      var controllerType = this.TokenParser.GetEnumValue<AsetekCoolerControllerType>(communicationData.DevicePathToken);
      switch (controllerType)
      {
        case AsetekCoolerControllerType.InitialSettings:
          // The 16-byte layout is: 0-2 main RGB, 3-5 fade RGB, 6-8 warning RGB, 9 warning
          // temperature, 10 fade/throb value, 11 throb sequence, 12-15 flags (light, fade, throb,
          // high temp), where any nonzero byte means true. The fan type is always forced to
          // Voltage, and any other length is ignored.
          if (bytes.Length == 16)
          {
            device.SetMainRuntimeColor(bytes[0], bytes[1], bytes[2]);
            device.SetFadeToColor(bytes[3], bytes[4], bytes[5]);
            device.SetHighTemperatureWarningColor(bytes[6], bytes[7], bytes[8]);
            device.SetHighTemperatureWarningTemperature(bytes[9]);
            device.SetFadeThrobInt(bytes[10]);
            device.SetThrobSeq(bytes[11]);
            device.SetLightEnable(0 == bytes[12] ? false : true);
            device.SetFadeEnable(0 == bytes[13] ? false : true);
            device.SetThrobEnable(0 == bytes[14] ? false : true);
            device.SetHighTempEnable(0 == bytes[15] ? false : true);
            device.SetFanType(AsetekCoolerFanControlType.Voltage);
            this.ApplySettings(device);
          }

          break;

        case AsetekCoolerControllerType.PumpRpm:
          if (bytes.Length == 1)
          {
            // This needs exactly one byte; position is still 0 here, so it is simply the first
            // byte.
            device.SetPumpSpeed(bytes.Skip(position).First());
          }

          break;

        case AsetekCoolerControllerType.FanRpm:
          if (bytes.Length == 1)
          {
            device.SetFanSpeed(bytes.Skip(position).First());
          }

          break;

        case AsetekCoolerControllerType.PumpMode:
          if (bytes.Length == 4)
          {
            device.SetPumpMode(ByteDataDeserializer.ConvertEnumFromBytes<AsetekCoolerPumpMode>(bytes.Skip(position).Take(4).ToArray()));
          }

          break;

        case AsetekCoolerControllerType.FanMode:
          // The first four bytes hold the mode, and extra bytes are read only for an exact length.
          // For Custom with 16 bytes, the profiles are bytes 4-9 and 10-15. For Fixed with 8
          // bytes, the duration is an int from bytes 4-7. Any other case passes null profiles and
          // duration 0, for example Custom with 8 bytes.
          if (bytes.Length >= 4)
          {
            var fanModeByte = ByteDataDeserializer.ConvertEnumFromBytes<AsetekCoolerFanMode>(bytes.Skip(position).Take(4).ToArray());
            position += 4;
            byte[] profile1 = null;
            byte[] profile2 = null;
            int duration = 0;
            if (fanModeByte == AsetekCoolerFanMode.Custom && bytes.Length == 16)
            {
              profile1 = bytes.Skip(position).Take(6).ToArray();
              position += 6;
              profile2 = bytes.Skip(position).Take(6).ToArray();
            }

            if (fanModeByte == AsetekCoolerFanMode.Fixed && bytes.Length == 8)
            {
              duration = ByteDataDeserializer.ConvertIntFromBytes(bytes.Skip(position).Take(4).ToArray());
            }

            device.SetFanMode(fanModeByte, profile1, profile2, duration);
          }

          break;

        case AsetekCoolerControllerType.Led:
          // This uses the same 16-byte layout as InitialSettings but reads only the light and
          // high-temp flags, with their colors and temperature. A color is set only when its flag
          // is nonzero, so a disabled light keeps its previous color, and the fade and throb
          // values are not touched.
          if (bytes.Length == 16)
          {
            var lightEnabled = 0 == bytes[12] ? false : true;
            device.SetLightEnable(lightEnabled);
            if (lightEnabled)
            {
              device.SetMainRuntimeColor(bytes[0], bytes[1], bytes[2]);
            }

            var highTempEnabled = 0 == bytes[15] ? false : true;
            device.SetHighTempEnable(highTempEnabled);
            if (highTempEnabled)
            {
              device.SetHighTemperatureWarningColor(bytes[6], bytes[7], bytes[8]);
              device.SetHighTemperatureWarningTemperature(bytes[9]);
            }

            this.ApplySettings(device);
          }

          break;

        case AsetekCoolerControllerType.ExternalTemperature:
          if (bytes.Length == 3)
          {
            var device2 = device as AsetekCoolerV2Device;
            // Unlike the routing in InternalProcessExternalTemperatureData, the flag here is true
            // only when byte 0 is exactly 1. The third byte is passed through instead of 0, and
            // devices that are not V2 are ignored.
            device2?.SetExternalTemperature(bytes[0] == 1, bytes[1], bytes[2]);
          }

          break;

        case AsetekCoolerControllerType.StoreSettings:
          // This has no length check. The outcome reaches the client only through the registered
          // notification callback.
          var device3 = device as AsetekCoolerV2Device;
          if (device3 != null)
          {
            var success = device3.StoreSettings();
            this.SendMessageToClient(success ? "SuccessAsetekStore" : "FailAsetekStore");
          }

          break;
      }

      if (exceptions.Count > 0)
      {
        new AggregateExceptionBuilder(exceptions).ThrowIfExists();
      }

      return CompletedTask.Empty;
    }

    private Task SetAllFans100PercentsAsetekDevice()
    {
      var exceptions = this.CheckLuidsAndCacheDevices();

      foreach (var device in cachedDevices)
      {
        // The cache is iterated directly, so only devices found by an earlier OnDeviceArrival are
        // affected.
        device.SetFanMode(AsetekCoolerFanMode.Max, null, null, 0);
        device.SetPumpMode(AsetekCoolerPumpMode.Performance);
      }

      if (exceptions.Count > 0)
      {
        new AggregateExceptionBuilder(exceptions).ThrowIfExists();
      }

      return CompletedTask.Empty;
    }

    private Task SetAllLedsAsetekDevice(IReadableSettings settings, RgbColor color)
    {
      var exceptions = this.CheckLuidsAndCacheDevices();

      foreach (var device in cachedDevices)
      {
        // The high-temperature warning is turned off so that each device shows only the single
        // given color, which is then pushed by ApplySettings.
        device.SetLightEnable(true);
        device.SetHighTempEnable(false);
        device.SetMainRuntimeColor(color.Red, color.Green, color.Blue);
        this.ApplySettings(device);
      }

      if (exceptions.Count > 0)
      {
        new AggregateExceptionBuilder(exceptions).ThrowIfExists();
      }

      return CompletedTask.Empty;
    }

    private void ApplySettings(AsetekCoolerBaseDevice device)
    {
      //// currently saving to device is possible only for AsetekCoolerV2Device, maybe in the future it will be possible also for AsetekCoolerDevice
      var updateDevice = device as AsetekCoolerV2Device;
      // Only V2 devices receive UpdateSettings; for other devices the setters change only the
      // object.
      updateDevice?.UpdateSettings();
    }

    /// <summary>
    /// Local enumeration and the Pro arrival each run in their own try block, so a throw in one
    /// still lets the other run.
    /// </summary>
    public Task OnDeviceArrival()
    {
      List<Exception> exceptions = new List<Exception>();

      try
      {
        exceptions.AddRange(this.EnumerateDevices());
      }
      catch (Exception e)
      {
        exceptions.Add(e);
      }

      try
      {
        this.asetekCoolerProComponent.OnDeviceArrival();
      }
      catch (Exception e)
      {
        exceptions.Add(e);
      }

      if (exceptions.Count > 0)
      {
        new AggregateExceptionBuilder(exceptions).ThrowIfExists();
      }

      return CompletedTask.Empty;
    }

    private List<Exception> EnumerateDevices()
    {
      var exceptions = new List<Exception>();
      // Both device types are merged into one list, and only PIDs the sharing service allows are
      // kept.
      var deviceList = SI_DeviceEnumerator.EnumerateNative<AsetekCoolerDevice>()
        .Cast<AsetekCoolerBaseDevice>()
        .Union(SI_DeviceEnumerator.EnumerateNative<AsetekCoolerV2Device>().Cast<AsetekCoolerBaseDevice>())
        .Where(d => DevicesSharingService.Instance.IsAllowedToEnumerate(d.Pid))
        .ToList();

      // Reconciliation runs only when the enumerated count differs from the cache count; an equal
      // count leaves the cache and the LUIDs as they are.
      if (deviceList.Count != cachedDevices.Count)
      {
        processedLuids.Clear();
        // The loop walks backwards so that RemoveAt never shifts entries not yet visited. A device
        // whose ReadLUID returns false or throws is dropped from this pass.
        for (int i = deviceList.Count - 1; i >= 0; i--)
        {
          try
          {
            if (deviceList[i].ReadLUID(10))
            {
              continue;
            }
          }
          catch (Exception e)
          {
            exceptions.Add(e);
          }

          deviceList.RemoveAt(i);
        }

        // The candidate is declared outside the loop, so it only grows. For example, with LUIDs 1,
        // 2 and a second 2, the duplicate skips 1 and 2 and gets 3.
        ushort luidCandidate = 1;
        foreach (var device in deviceList)
        {
          // A device needs a new LUID if its own is invalid or another device already claimed the
          // same LUID earlier in this pass.
          if (!device.IsLuidValid()
            || processedLuids.Contains(device.Luid))
          {
            while (deviceList.Any(d => (d.Luid == luidCandidate)) || cachedDevices.Any(d => (d.Luid == luidCandidate)))
            {
              luidCandidate++;
            }

            bool written = false;
            try
            {
              written = device.WriteLUID(luidCandidate);
            }
            catch (Exception e)
            {
              exceptions.Add(e);
            }

            // A device whose write fails or still reads invalid is neither recorded nor cached,
            // but it stays in deviceList.
            if (!written || !device.IsLuidValid())
            {
              continue;
            }
          }

          processedLuids.Add(device.Luid);

          // The cache keeps its existing object for a known LUID, and only new LUIDs add entries.
          if (cachedDevices.All(d => d.Luid != device.Luid))
          {
            cachedDevices.Add(device);
          }
        }

        //// see if any devices have been unplugged
        var removedDevices = cachedDevices.Where(d => !deviceList.Any(dl => dl.Luid == d.Luid)).ToList();
        // Cached devices whose LUID no longer appears in the enumeration are dropped, along with
        // their initial settings in the monitor.
        foreach (var device in removedDevices)
        {
          this.initialDevicesSettingsMonitor?.RemoveInitialSettings(device.DeviceInstance);
          cachedDevices.Remove(device);
        }

        foreach (var device in deviceList)
        {
          var cachedDevice = cachedDevices.FirstOrDefault(cd => cd.Luid == device.Luid);
          if (cachedDevice != null)
          {
            // Kept cache entries take the index from the fresh enumeration, since a device's
            // position can change between enumerations while its LUID stays the same.
            cachedDevice.Index = device.Index;
          }
        }
      }

      return exceptions;
    }

    #endregion

    #region Private fields and Properties

    private readonly ILog logger;
    private readonly AsetekCoolerProComponent asetekCoolerProComponent;
    /// <summary>
    /// This list is static, so it is shared by all instances. It is filled only by EnumerateDevices
    /// and emptied by Reset.
    /// </summary>
    private static readonly List<AsetekCoolerBaseDevice> cachedDevices = new List<AsetekCoolerBaseDevice>();
    /// <summary>
    /// These are the LUIDs claimed during the current reconciliation pass, used to detect
    /// duplicates; the list is cleared at the start of each pass.
    /// </summary>
    private static readonly List<ushort> processedLuids = new List<ushort>();
    private readonly IInitialDevicesSettingsMonitor initialDevicesSettingsMonitor;
    private Action<string> sendMessageToClient;

    #endregion
  }
}
