/*
 * Wraps a Zalvivo fan controller and decides when to send it a new fan power. Static dictionaries
 * keyed by DeviceInstance are shared by all objects. Callers push a target power through
 * CacheFanPower or QueueExternalTemperatureData. Each UpdateInfo runs the base update and then
 * ApplyExternalTemperature, which writes a queued value only when it differs from the last one
 * written.
 */
using CyvaVan.Common;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Zalvivo;
using CyvaVan.Common.DevicesDefinitions.DevicesSharing;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Flextronics;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Devices.Zalvivo.Core;
using CyvaVan.Devices.Zalvivo.Interface;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

namespace CyvaVan.Devices.Zalvivo.Zalvivo
{
    public class ZalvivoDevice : ZalvivoDeviceBase
    {
        #region Protected Static Members

        protected static ConcurrentDictionary<DeviceInstance, int> fanModes =
            new ConcurrentDictionary<DeviceInstance, int>();

        /// <summary>
        /// Holds the pending power for each device until the next apply. DefaultEmptyValue means
        /// nothing is pending.
        /// </summary>
        protected static ConcurrentDictionary<DeviceInstance, int> fanValueQueue =
            new ConcurrentDictionary<DeviceInstance, int>();

        /// <summary>
        /// Holds the last power written to each device, so an unchanged value is not sent again.
        /// </summary>
        protected static ConcurrentDictionary<DeviceInstance, int> fanValueCache =
            new ConcurrentDictionary<DeviceInstance, int>();

        protected static ConcurrentDictionary<DeviceInstance, DateTime> activityTimestamps =
            new ConcurrentDictionary<DeviceInstance, DateTime>();

        protected const int DefaultEmptyValue = -1;

        #endregion

        #region Constructors

        protected ZalvivoDevice(ICommunicationHandle handle, DeviceInstance instance) : base(handle, instance)
        {
        }

        #endregion

        #region Factory

        /// <summary>
        ///     Factory method for the device.
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="instance"></param>
        /// <returns></returns>
        public static async Task<ZalvivoDevice> Create(ICommunicationHandle handle, DeviceInstance instance)
        {
            //Create the device object
            ZalvivoDevice retval = new ZalvivoDevice(handle, instance);

            //Assign the model strings
            await retval.UpdateModel();

            //Check the model of the device
            if (!FlextronicsDeviceDefinition.SupportedDevices.Contains(retval.Model) ||
                !DevicesSharingService.Instance.IsAllowedToEnumerate(instance.DeviceTypeInfo.Pid, retval.Model))
            {
                // We don't want to use the device if it's not supported - or device used by sibling iCUE
                retval.Dispose();
                throw new Core.ZalvivoNotSupportedDeviceException();
            }

            return retval;
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Storing the value in both maps marks it as already applied. After CacheFanPower(d, 40)
        /// the queue and the cache both hold 40, so the next apply writes nothing. The value is
        /// only sent if the five-second revival check has cleared the cache.
        /// </summary>
        public new static void CacheFanPower(DeviceInstance instance, int value)
        {
            fanValueQueue.AddOrUpdate(instance, value, (oldkey, oldvalue) => value);
            fanValueCache.AddOrUpdate(instance, value, (oldkey, oldvalue) => value);
        }

        public new static void QueueExternalTemperatureData(DeviceInstance instance, DeviceCommunicationData data)
        {
            // Only Fan settings are handled. Data[2] is the current temperature, Data[3..8] holds
            // six temperature points and Data[9..14] holds six matching speed points. The
            // interpolated speed is queued but not cached, so it is written on the next apply if
            // it differs.
            if (FlextronicsPathTokenParser.Instance.GetEnumValue<ExternalTemperatureSetting>(data.DevicePathToken) ==
                ExternalTemperatureSetting.Fan)
            {
                // If Data holds fewer than 15 bytes, the copy throws and the catch leaves the
                // queue as it was.
                try
                {
                    byte temperature = data.Data[2];
                    byte[] temperaturePoints = new byte[6];
                    byte[] speedPoints = new byte[6];
                    Array.Copy(data.Data, 3, temperaturePoints, 0, 6);
                    Array.Copy(data.Data, 9, speedPoints, 0, 6);
                    int value = TwoArraysInterpolationHelper.Interpolate(
                        temperaturePoints.Select(t => (int)t).ToArray(),
                        speedPoints.Select(f => (int)f).ToArray(), temperature);
                    fanValueQueue.AddOrUpdate(instance, value, (oldkey, oldvalue) => value);
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion

        #region Public Methods

        public override async Task UpdateInfo(IGroupsService groupsService)
        {
            await base.UpdateInfo(groupsService);
            await this.ApplyExternalTemperature();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// On the first call the stored time is DateTime.MinValue, so the gap exceeds five seconds
        /// and the cache is cleared. Clear empties every device's cache, not only this one's, so
        /// any queued value is resent even if it is unchanged.
        /// </summary>
        private async Task ApplyExternalTemperature()
        {
            //Throttling mechanism 
            if ((DateTime.UtcNow - activityTimestamps.GetOrAdd(instance, DateTime.MinValue)) >
                TimeSpan.FromMilliseconds(5 * 1000))
            {
                // Inactive for more than 5 seconds, it's a revived device
                fanValueCache.Clear();
            }

            int value = fanValueQueue.GetOrAdd(instance, DefaultEmptyValue);
            // Forced full speed takes priority: the queued value waits until a fan mode ends it.
            if (value != DefaultEmptyValue && !flags.Get(instance, defaultValue: false))
            {
                int cachedValue = fanValueCache.GetOrAdd(instance, DefaultEmptyValue);
                if (value != cachedValue)
                {
                    // Only the low byte is sent, so a value of 300 would go out as 44.
                    await controllerWriter.SetFanPower((byte)(value & 0xFF));

                    fanValueCache.AddOrUpdate(instance, value, (oldkey, oldvalue) => value);
                    // The queue is reset only after a write. A value that matched the cache stays
                    // queued.
                    fanValueQueue.AddOrUpdate(instance, DefaultEmptyValue, (oldkey, oldvalue) => DefaultEmptyValue);
                }
            }

            // The time is stamped on every call, even when nothing is written, so only a real
            // five-second gap counts as a revived device.
            activityTimestamps.AddOrUpdate(
                instance,
                addValue: DateTime.UtcNow,
                updateValueFactory: (oldkey, oldvalue) => DateTime.UtcNow);
        }

        #endregion        
    }
}
