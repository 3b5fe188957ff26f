namespace CyvaVan.Service.Common.Services
{
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.Shared.Extensions;
    using CyvaVan.Common.Shared.Logger;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.CachedSettings;
    using CyvaVan.Service.Common.Core;
    using System;
    using System.Collections.Generic;
    using System.Collections.Concurrent;
    using System.Linq;

    /// <summary>
    /// The fake group service made to work with customized EC tables having missing CPUTempSource value.
    /// </summary>
    public class GroupsServiceFake : IGroupsService
    {
        /// <summary>
        /// Readable settings.
        /// </summary>
        private readonly IReadableSettings settingsSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupsServiceFake" /> class.
        /// </summary>
        /// <param name="settings">Readable settings.</param>
        public GroupsServiceFake(IReadableSettings settings)
        {
            this.settingsSource = settings;
        }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <value>The settings.</value>
        public IReadableSettings Settings => this.settingsSource;

        /// <summary>
        /// Gets the group setting.
        /// </summary>
        /// <param name="sensor">The sensor instance.</param>
        /// <returns>The groups setting instance.</returns>
        public GroupSetting GetGroupSetting(SensorInstance sensor)
        {
            return null;
        }

        /// <summary>
        /// Gets the group temperature.
        /// </summary>
        /// <param name="tempSource">The temp source.</param>
        /// <returns>The temperature.</returns>
        public double GetGroupTemperature(SensorInstance tempSource)
        {
            return 0;
        }

        /// <summary>
        /// Gets the temp sensors for parent.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>Temperature sensors for device.</returns>
        public IEnumerable<SensorInstance> GetTempSensorsForParent(DeviceInstance device)
        {
            yield break;
        }

        /// <summary>
        /// Sets the or update group temperature.
        /// </summary>
        /// <param name="tempSource">The temp source.</param>
        /// <param name="tempValue">The temp value.</param>
        public void SetOrUpdateGroupTemperature(SensorInstance tempSource, double tempValue)
        {
        }
    }

    /// <summary>
    /// Stores and provides group temperatures.
    /// </summary>
    public class GroupsService : IGroupsService
    {
        /// <summary>
        /// The logger.
        /// </summary>
        private readonly ILog logger;

        /// <summary>
        /// The readable settings.
        /// </summary>
        private readonly IReadableSettings settingsSource;

        /// <summary>
        /// The group temperatures.
        /// </summary>
        private readonly ConcurrentDictionary<SensorInstance, double> groupTemperatures = new ConcurrentDictionary<SensorInstance, double>();

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupsService" /> class.
        /// </summary>
        /// <param name="settings">Readable settings.</param>
        public GroupsService(IReadableSettings settings)
        {
            this.settingsSource = settings;
            this.logger = this.CreateLogger<GroupsService>();
        }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <value>The settings.</value>
        public IReadableSettings Settings => this.settingsSource;

        /// <summary>
        /// Sets the or update group temperature.
        /// </summary>
        /// <param name="tempSource">The temp source.</param>
        /// <param name="tempValue">The temp value.</param>
        public void SetOrUpdateGroupTemperature(SensorInstance tempSource, double tempValue)
        {
            // Last write wins; the indexer inserts or overwrites without checking the previous
            // value.
            this.groupTemperatures[tempSource] = tempValue;
        }

        /// <summary>
        /// Gets the group temperature.
        /// </summary>
        /// <param name="tempSource">The temp source.</param>
        /// <returns>The double.</returns>
        public double GetGroupTemperature(SensorInstance tempSource)
        {
            // The -1 is overwritten by TryGetValue even on failure, so a missing sensor yields 0,
            // not -1.
            double result = -1;

            if (!this.groupTemperatures.TryGetValue(tempSource, out result))
            {
                // A lookup for Package retries as Package #1, e.g. a stored Package #1 at 55.0
                // answers a request for Package.
                if (tempSource.OriginalName == "Package")
                {
                    // This changes the caller's SensorInstance; the name stays Package #1
                    // afterwards, and it may alter the object's key equality.
                    tempSource.OriginalName += " #1";
                    this.groupTemperatures.TryGetValue(tempSource, out result);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the group setting.
        /// </summary>
        /// <param name="sensor">The sensor instance.</param>
        /// <returns>The groups setting instance.</returns>
        public GroupSetting GetGroupSetting(SensorInstance sensor)
        {
            // Settings configured explicitly take precedence; the fallback below runs only when
            // none exist.
            var settings = this.settingsSource.GetGroupSetting(sensor);

            if (settings != null)
            {
                return settings;
            }

            var bestTemp = SensorInstance.Empty;
            // Only sensors whose parent device pid is cpuid are candidates; the query is deferred
            // and runs again over live keys.
            var temps = this.groupTemperatures.Keys.Where(k => k.ParentDevice.DeviceTypeInfo.Pid == "cpuid");
            // Ordinal-free string Min: with Package #0 and Package #1 present, Package #0 wins;
            // with none it is null.
            var bestPackageName = temps.Where(item => item.OriginalName.StartsWith("Package")).Min(item => item.OriginalName);

            foreach (var item in temps)
            {
                // A Package match wins; until one is seen, the first non-Package sensor is kept as
                // a fallback.
                bestTemp = item.OriginalName == bestPackageName ? item : bestTemp;

                if (bestTemp == SensorInstance.Empty)
                {
                    bestTemp = item;
                }
            }

            // With no cpuid sensors stored, null is returned, just as when no setting exists.
            if (bestTemp != SensorInstance.Empty)
            {
                settings = new GroupSetting
                {
                    Instance = sensor,
                    Temp = bestTemp
                };
            }

            return settings;
        }

        /// <summary>
        /// Gets the temp sensors for parent.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>Temperature sensors for device.</returns>
        public IEnumerable<SensorInstance> GetTempSensorsForParent(DeviceInstance device)
        {
            // Evaluated lazily, so the result reflects the dictionary at enumeration time, not at
            // the call.
            return this.groupTemperatures.Keys.Where(k => k.ParentDevice == device);
        }
    }
}
