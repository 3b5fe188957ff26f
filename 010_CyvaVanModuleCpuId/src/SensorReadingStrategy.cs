/*
 * Reads hardware sensor values for one device through an ICpuIdRemote instance and reports each
 * one to a caller-supplied handler as device type, sensor type, display name and value. A caller
 * first runs Initialize to attach the SDK and device index, then CollectData. CollectData walks
 * the sensor classes a subclass lists, reads every sensor in each class, and passes each reading
 * through three hooks: per sensor, per class and for the whole list. Each nested subclass picks
 * its classes and device type and renames or drops readings. The sensor-class-to-type map is
 * static, so every instance shares it.
 */
namespace CyvaVan.Module.CpuId
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CyvaVan.Common.DevicesDefinitions.CpuId;
    using Common;

    public class SensorReadingStrategy
    {
        public const string SensorNameTemperature = "Temp";
        public const string SensorNameFan = "Fan";
        public const string SensorNameVBat = "VBat";
        public const string SensorNameVCore = "VCPU";
        public const string SensorNameCore = "Core";
        public const string SensorNameTotal = "Load";
        public const string SensorNameCpuLoad = "CPU";
        public const string SensorNamePackage = "Package";
        /// <summary>
        /// Keys are the SDK's own sensor class ids. It is built once from the first non-null SDK
        /// and shared by all instances.
        /// </summary>
        private static Dictionary<int, CpuIdDeviceSensorType> sensorTypes;

        /// <summary>
        /// Base instances list no sensor classes and report Unsupported, so CollectData on Empty
        /// sends nothing to the handler.
        /// </summary>
        public static readonly SensorReadingStrategy Empty = new SensorReadingStrategy();
        /// <summary>
        /// These shared instances keep the Sdk and DeviceIndex from their latest Initialize call,
        /// so every caller of one instance reads the same device.
        /// </summary>
        public static readonly SensorReadingStrategy MainBoard = new MainBoardStrategy();
        public static readonly SensorReadingStrategy Processor = new ProcessorStrategy();
        public static readonly SensorReadingStrategy Drive = new DriveStrategy();
        public static readonly SensorReadingStrategy MemoryModule = new MemoryModuleStrategy();
        public static readonly SensorReadingStrategy DisplayAdapter = new DisplayAdapterStrategy();

        #region Public
        /// <summary>
        /// Must run before CollectData, because SensorClasses and CollectSensors read Sdk and
        /// DeviceIndex. The type map is filled before DeviceIndex is set.
        /// </summary>
        public void Initialize(ICpuIdRemote sdk, int deviceIndex)
        {
            Sdk = sdk;
            InitSensorTypes(sdk);
            DeviceIndex = deviceIndex;
        }


        /// <summary>
        /// Reports the filtered and renamed readings first, then runs the InternalCollectData hook,
        /// which does nothing in the base class.
        /// </summary>
        public void CollectData(Action<CpuIdDeviceType, CpuIdDeviceSensorType, string, float> sensorDataHandler)
        {
            var sensors = this.CollectSensors();
            foreach (var sensor in sensors) {
                // The map lookup throws if a reading's class is not among the five mapped classes.
                // Every class listed by the nested strategies is mapped.
                sensorDataHandler(this.DeviceType, sensorTypes[sensor.Class], sensor.Name, sensor.Value);
            }

            this.InternalCollectData(sensorDataHandler);
        }
        #endregion

        #region Protected
        protected List<SensorReadingInfo> CollectSensors()
        {
            var readingResult = new List<SensorReadingInfo>();

            // Hooks run in a fixed order: PostProcessSensor on each reading,
            // PostProcessClassSensors on each class's kept readings, then PostProcessSensors on
            // the combined list. Classes keep the order SensorClasses yields them in.
            foreach (var sensorClass in this.SensorClasses) {
                var sameClassSensors = new List<SensorReadingInfo>();

                var totalSensors = Sdk.GetNumberOfSensors(DeviceIndex, sensorClass);
                for (var sensorIndex = 0; sensorIndex < totalSensors; sensorIndex++) {
                    var sensorResult = this.ReadSensorInfo(sensorIndex, sensorClass);
                    // Readings the SDK fails to return are skipped, and the hook's false result
                    // drops a reading. The hook may also rename the reading in place.
                    if (null != sensorResult && this.PostProcessSensor(sensorIndex, totalSensors, sensorResult)) {
                        sameClassSensors.Add(sensorResult);
                    }
                }

                sameClassSensors = this.PostProcessClassSensors(sensorClass, sameClassSensors);
                readingResult.AddRange(sameClassSensors);
            }

            return this.PostProcessSensors(readingResult);
        }


        /// <summary>
        /// Returns null when the SDK reports failure. Only the class, index, name and value are
        /// kept. The SDK's type, info and the two extra outputs are thrown away.
        /// </summary>
        protected SensorReadingInfo ReadSensorInfo(int sensorIndex, int sensorClass)
        {
            var res1 = 0f;
            var res2 = 0f;
            var sensorValue = 0f;
            var sensorType = 0;
            var sensorName = string.Empty;
            var sensorInfo = 0;


            if (Sdk.GetSensorInfos(DeviceIndex, sensorIndex, sensorClass, ref sensorType, ref sensorName, ref sensorInfo, ref sensorValue, ref res1, ref res2)) {
                return new SensorReadingInfo(sensorClass, sensorIndex, sensorName, sensorValue);
            }

            return null;
        }


        protected virtual IEnumerable<int> SensorClasses
        {
            get
            {
                yield break;
            }
        }


        protected virtual CpuIdDeviceType DeviceType
        {
            get
            {
                return CpuIdDeviceType.Unsupported;
            }
        }


        /// <summary>
        /// Base naming replaces the SDK name of fan and temperature sensors with a numbered one,
        /// for example fan index 0 gives "Fan #1". Other classes keep the SDK name. Every reading
        /// is kept.
        /// </summary>
        protected virtual bool PostProcessSensor(int sensorIndex, int sensorsTotal, SensorReadingInfo sensorInfo)
        {
            if (sensorInfo.Class == Sdk.SensorClassFan) {
                sensorInfo.Name = this.BuildNumberedName(SensorNameFan, sensorIndex, sensorsTotal);
            }
            else if (sensorInfo.Class == Sdk.SensorClassTemperature) {
                sensorInfo.Name = this.BuildNumberedName(SensorNameTemperature, sensorIndex, sensorsTotal);
            }

            return true;
        }


        protected virtual List<SensorReadingInfo> PostProcessClassSensors(int sensorClass, List<SensorReadingInfo> sensors)
        {
            return sensors;
        }


        protected virtual List<SensorReadingInfo> PostProcessSensors(List<SensorReadingInfo> sensors)
        {
            return sensors;
        }


        protected virtual void InternalCollectData(Action<CpuIdDeviceType, CpuIdDeviceSensorType, string, float> sensorDataHandler)
        {}


        /// <summary>
        /// One-based by default: index 2 gives "Temp #3". sensorsTotal is not used here.
        /// </summary>
        protected virtual string BuildNumberedName(string startName, int sensorIndex, int sensorsTotal)
        {
            return startName + " #" + (sensorIndex + 1);
        }
        #endregion


        protected ICpuIdRemote Sdk { get; private set; }
        protected int DeviceIndex { get; private set; }


        private void InitSensorTypes(ICpuIdRemote sdk)
        {
            // Only the first call with a non-null sdk fills the map, and later SDKs are ignored.
            // If two of the SDK's class ids are equal, the collection initializer throws on the
            // duplicate key.
            if (sensorTypes == null || sensorTypes.Count == 0) {
                if (null != sdk) {
                    sensorTypes = new Dictionary<int, CpuIdDeviceSensorType>
                    {
                        {sdk.SensorClassFan, CpuIdDeviceSensorType.Fan},
                        {sdk.SensorClassFanPwm, CpuIdDeviceSensorType.FanPwm},
                        {sdk.SensorClassTemperature, CpuIdDeviceSensorType.Temperature},
                        {sdk.SensorClassVoltage, CpuIdDeviceSensorType.Voltage},
                        {sdk.SensorClassUtilization, CpuIdDeviceSensorType.Load},
                    };
                }
            }
        }


        private class ProcessorStrategy : SensorReadingStrategy
        {
            #region Protected
            protected override IEnumerable<int> SensorClasses
            {
                get
                {
                    yield return this.Sdk.SensorClassTemperature;
                    yield return this.Sdk.SensorClassUtilization;
                }
            }


            protected override CpuIdDeviceType DeviceType
            {
                get
                {
                    return CpuIdDeviceType.Processor;
                }
            }

            /// <summary>
            /// Does not call the base hook, so fans get no generic naming and temperatures not
            /// starting with Core or Package keep their SDK names. "UC" or "Processor" becomes
            /// "Load". Utilization sensors whose names start with "CPU" are dropped.
            /// </summary>
            protected override bool PostProcessSensor(int sensorIndex, int sensorsTotal, SensorReadingInfo sensorInfo)
            {
                if (sensorInfo.Name == "UC" || sensorInfo.Name == "Processor") {
                    sensorInfo.Name = SensorNameTotal;
                }

                if (sensorInfo.Class == Sdk.SensorClassTemperature && sensorInfo.Name.StartsWith(SensorNameCore)) {
                    // This number comes from the index among all temperature sensors, not among
                    // cores. PostProcessClassSensors renumbers it afterwards.
                    sensorInfo.Name = this.BuildNumberedName(SensorNameCore, sensorIndex, sensorsTotal);
                }

                if (sensorInfo.Class == Sdk.SensorClassUtilization && sensorInfo.Name.StartsWith(SensorNameCpuLoad)) {
                    return false;
                }

                if (sensorInfo.Class == Sdk.SensorClassTemperature && sensorInfo.Name.StartsWith(SensorNamePackage)) {
                    sensorInfo.Name = this.BuildNumberedName(SensorNamePackage, sensorIndex, sensorsTotal);
                }

                return true;
            }


            /// <summary>
            /// Renumbers core temperatures from one in name order, sorting by length first so "Core
            /// #10" follows "Core #9". Example: Package at index 0 and two cores at 1 and 2 become
            /// "Core #2" and "Core #3" per sensor. They are then renamed "Core #1" and "Core #2".
            /// </summary>
            protected override List<SensorReadingInfo> PostProcessClassSensors(int sensorClass, List<SensorReadingInfo> sensors)
            {
                if (sensorClass == Sdk.SensorClassTemperature) {
                    var newIndex = 0;
                    // fix indexing of "Core #" sensors
                    foreach (var coreSensor in sensors.Where(i => i.Name.StartsWith(SensorNameCore)).OrderBy(i => i.Name.Length).ThenBy(i => i.Name)) {
                        coreSensor.Name = this.BuildNumberedName(SensorNameCore, newIndex++, sensors.Count);
                    }
                }
                return sensors;
            }
            #endregion
        }


        private class MainBoardStrategy : SensorReadingStrategy
        {
            #region Protected
            protected override IEnumerable<int> SensorClasses
            {
                get
                {
                    yield return this.Sdk.SensorClassFan;
                    yield return this.Sdk.SensorClassTemperature;
                    yield return this.Sdk.SensorClassVoltage;
                }
            }


            protected override CpuIdDeviceType DeviceType
            {
                get
                {
                    return CpuIdDeviceType.MainBoard;
                }
            }


            /// <summary>
            /// Keeps only two voltages: any casing of "VBAT" becomes "VBat", and the listed core
            /// voltage names become "VCPU". Other voltages are dropped. Fans and temperatures use
            /// the base numbering.
            /// </summary>
            protected override bool PostProcessSensor(int sensorIndex, int sensorsTotal, SensorReadingInfo sensorInfo)
            {
                if (sensorInfo.Class == Sdk.SensorClassVoltage) {
                    if (StringComparer.OrdinalIgnoreCase.Equals("VBAT", sensorInfo.Name)) {
                        sensorInfo.Name = "VBat";
                        return true;
                    }

                    var coreVoltageNames = new[] {"CPU VCORE", "VCORE", "CPU Core Voltage"};
                    var currentName = sensorInfo.Name;
                    if (coreVoltageNames.Any(name => StringComparer.OrdinalIgnoreCase.Equals(name, currentName))) {
                        sensorInfo.Name = "VCPU";
                        return true;
                    }

                    return false;
                }

                return base.PostProcessSensor(sensorIndex, sensorsTotal, sensorInfo);
            }
            #endregion
        }


        private class DriveStrategy : SensorReadingStrategy
        {
            #region Protected
            protected override IEnumerable<int> SensorClasses
            {
                get
                {
                    // A drive reports only temperatures, which the base hook names "Temp #1",
                    // "Temp #2" and so on.
                    yield return this.Sdk.SensorClassTemperature;
                }
            }


            protected override CpuIdDeviceType DeviceType
            {
                get
                {
                    return CpuIdDeviceType.Drive;
                }
            }
            #endregion
        }


        private class DisplayAdapterStrategy : SensorReadingStrategy
        {
            #region Protected
            protected override IEnumerable<int> SensorClasses
            {
                get
                {
                    yield return this.Sdk.SensorClassFan;
                    yield return this.Sdk.SensorClassTemperature;
                    yield return this.Sdk.SensorClassUtilization;
                }
            }


            protected override CpuIdDeviceType DeviceType
            {
                get
                {
                    return CpuIdDeviceType.DisplayAdapter;
                }
            }


            /// <summary>
            /// Zero-based, unlike the base, so the first fan of a display adapter is "Fan #0".
            /// </summary>
            protected override string BuildNumberedName(string startName, int sensorIndex, int sensorsTotal)
            {
                return startName + " #" + sensorIndex;
            }
            #endregion
        }


        private class MemoryModuleStrategy : SensorReadingStrategy
        {
            #region Protected
            /// <summary>
            /// Voltages keep their SDK names because the base hook only renames fans and
            /// temperatures.
            /// </summary>
            protected override IEnumerable<int> SensorClasses
            {
                get
                {
                    yield return this.Sdk.SensorClassFan;
                    yield return this.Sdk.SensorClassTemperature;
                    yield return this.Sdk.SensorClassVoltage;
                }
            }


            protected override CpuIdDeviceType DeviceType
            {
                get
                {
                    return CpuIdDeviceType.MemoryModule;
                }
            }
            #endregion
        }
    }
}
