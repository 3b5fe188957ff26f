/*
 * Provides the shared behaviour of power supply devices in the device cache. It maps fan and 12V
 * current sensors to their settings types and turns fan settings into fan mode and fan power
 * commands. It also estimates input power from the input voltage and output power readings.
 * HandleFan records in AlertState whether the fan is forced to maximum, and
 * CreateExternalTemperatureCommunicationData reads that flag. Single-rail compatibility lives in
 * the Capabilities dictionary rather than in a field.
 */
using System;
using System.Collections.Generic;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.DataSerialization.PowerSupplyUnit;
using CyvaVan.DeviceCache.Items.Sensors;
using CyvaVan.DeviceCache.Items.Settings;
using CyvaVan.DeviceCache.Items.Settings.Current;
using CyvaVan.DeviceCache.Items.Settings.Fan;
using CyvaVan.DeviceCache.Items.Settings.Fan.Enums;
using CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.DeviceCache.Items.Devices
{
  internal abstract class BasePsuDevice : BaseDevice
  {
    private const string SingleRailCompatibleKey = "single-rail-compatible";

    #region Constructors

    internal BasePsuDevice(
      string id,
      ICommunicationProvider communicationProvider)
      : base(id, communicationProvider)
    {
      Capabilities = new Dictionary<string, object>();
      SingleRailCompatible = false;
    }

    #endregion

    #region Protected properties

    protected bool AlertState { get; private set; }
    /// <summary>
    /// Reads false when the key is absent; the setter writes into Capabilities, so the
    /// constructor's false assignment creates the entry.
    /// </summary>
    protected bool SingleRailCompatible
    {
      get
      {
        if (!Capabilities.ContainsKey(SingleRailCompatibleKey))
        {
          return false;
        }
        return (bool)Capabilities[SingleRailCompatibleKey];
      }
      set
      {
        Capabilities[SingleRailCompatibleKey] = value;
      }
    }

    #endregion

    #region Protected methods

    protected override Type InternalGetDeviceSettings()
    {
      // PSU doesn't have a device settings section in profile
      return null;
    }

    protected override Type InternalGetSensorSettings(SensorType type)
    {
      switch (type)
      {
        case SensorType.Fan:
          return typeof(PsuFanSettings);
        case SensorType.Current12V:
          return typeof(PsuCurrentSettings);
      }

      return null;
    }

    protected float GetPowerInValue()
    {
      float voltageIn = GetSensorValue<float>(SensorType.VoltageIn, 0);
      float powerOut = GetSensorValue<float>(SensorType.PowerOut, 0);

      // Input power is looked up on the power curve for this device's name from output power and
      // input voltage, then narrowed to float.
      return (float)PowerCurves.InterpolatePowerIn(powerOut, voltageIn, DeviceName);
    }

    protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForDevice(BaseSettings settingPair)
    {
      // PSU doesn't have a device settings section in profile

      yield break;
    }

    protected internal override DeviceCommunicationData ProcessExternalTemperatureForSensor(BaseSensor sensor, ITemperatureBasedSettings settings)
    {
      switch (sensor.SensorType)
      {
        case SensorType.Fan:
          return CreateExternalTemperatureCommunicationData(sensor, settings);
      }

      // Only fan sensors produce external temperature data; any other sensor type throws.
      throw new NotImplementedException("BasePsuDevice ProcessExternalTemperatureForSensor");
    }

    #endregion

    protected IEnumerable<DeviceCommunicationData> HandleFan(SensorSettingPair settings)
    {
      var fanSettings = settings.Settings as PsuFanSettings;

      DeviceCommunicationDataFactory factory = new DeviceCommunicationDataFactory(GetDeviceInstance(),
        PowerSupplyUnitPathTokenParser.Instance);

      // Only Default maps to the native Normal mode; Fixed, FanModeMax and every other mode switch
      // the unit to Manual.
      var modeType = fanSettings.Mode == PsuFanMode.Default ? PowerSupplyUnitNativeFanModeType.Normal : PowerSupplyUnitNativeFanModeType.Manual;

      yield return factory.CreateData(modeType,
        PowerSupplyUnitControllerType.FanMode);

      // As this is an iterator, AlertState changes only after the caller enumerates past the mode
      // command; FanModeMax sets it, every other mode clears it.
      AlertState = fanSettings.Mode == PsuFanMode.FanModeMax;

      // Fixed sends the configured percentage cast to a byte, FanModeMax sends 100, and other
      // modes send only the mode command.
      if (fanSettings.Mode == PsuFanMode.Fixed)
      {
        yield return factory.CreateData((byte)fanSettings.Percents,
          PowerSupplyUnitControllerType.FanPower);
      }
      else if (fanSettings.Mode == PsuFanMode.FanModeMax)
      {
        yield return factory.CreateData((byte)100,
          PowerSupplyUnitControllerType.FanPower);
      }
    }

    private DeviceCommunicationData CreateExternalTemperatureCommunicationData(BaseSensor sensor, ITemperatureBasedSettings settings)
    {
      // While the fan is forced to maximum by the last HandleFan run, no external temperature data
      // is built and the default value is returned.
      if (!AlertState)
      {
        return GetExternalTemperatureCommunicationData(sensor, settings,
          PowerSupplyUnitPathTokenParser.Instance.CreateToken(ExternalTemperatureSetting.Fan));
      }

      return default(DeviceCommunicationData);
    }
  }
}
