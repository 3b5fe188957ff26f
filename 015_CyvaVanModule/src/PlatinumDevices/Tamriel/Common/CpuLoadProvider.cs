/*
 * Reads a CPU utilization value through CpuIdRemoteProvider and returns it as an int, or
 * IsNotDefined (-1) when it cannot. GetCpuLoad first checks that the provider is alive, then finds
 * the device whose class is the processor class, then scans that device's utilization sensors.
 * Each of these three steps can end the search with -1.
 */
namespace CyvaVan.Module.PlatinumDevices.Tamriel.Common {
    using CyvaVan.Module.Common;

    internal class CpuLoadProvider {

        #region Public Properties

        public const int IsNotDefined = -1;

        #endregion

        #region Public Methods

        public static int GetCpuLoad() {
            var result = IsNotDefined;
            if (!CpuIdRemoteProvider.IsAlive) {
                return result;
            }
            result = GetCpuLoad(GetCpuIdProcessorIndex());
            return result;
        }

        #endregion

        #region Private Methods

        private static int GetCpuLoad(int deviceIndex) {
            int result = IsNotDefined;
            if (deviceIndex == IsNotDefined) {
                return result;
            }

            // Every accepted sensor overwrites the result, so the last utilization sensor whose
            // name does not start with "CPU" wins; its float value is truncated toward zero, so
            // 37.9 becomes 37.
            var sensorCount = CpuIdRemoteProvider.Sdk.GetNumberOfSensors(deviceIndex, CpuIdRemoteProvider.Sdk.SensorClassUtilization);
            for (var sensorIndex = 0; sensorIndex < sensorCount; sensorIndex++) {
                var sensorInfo = ReadSensorInfo(deviceIndex, sensorIndex, CpuIdRemoteProvider.Sdk.SensorClassUtilization);
                if (sensorInfo != null && sensorInfo.Class == CpuIdRemoteProvider.Sdk.SensorClassUtilization &&
                    !sensorInfo.Name.StartsWith("CPU")) {
                    result = (int)sensorInfo.Value;
                }
            }
            return result;
        }

        private static int GetCpuIdProcessorIndex() {
            var result = IsNotDefined;
            var count = CpuIdRemoteProvider.Sdk.GetNumberOfDevices();
            // A device count the SDK does not report as defined is treated as zero, so the loop is
            // skipped and -1 is returned.
            if (!CpuIdRemoteProvider.Sdk.IsDefined(count)) {
                count = 0;
            }
            for (var i = 0; i < count; i++) {
                // The scan continues after a match, so when several devices have the processor
                // class the highest index is kept.
                var cpuClass = (uint)CpuIdRemoteProvider.Sdk.GetDeviceClass(i);
                if (cpuClass == CpuIdRemoteProvider.Sdk.ClassDeviceProcessor) {
                    result = i;
                }
            }
            return result;
        }

        private static CpuId.SensorReadingInfo ReadSensorInfo(int deviceIndex, int sensorIndex, int sensorClass) {
            var min = 0F;
            var max = 0F;
            var instanceValue = 0;
            var overload = string.Empty;
            var value = 0F;
            var active = 0;

            // The min, max, instance and active values filled by the call are discarded. A failed
            // read returns null, and the caller skips it.
            if (CpuIdRemoteProvider.Sdk.GetSensorInfos(deviceIndex, sensorIndex, sensorClass, ref instanceValue, ref overload, ref active, ref value, ref min, ref max)) {
                return new CpuId.SensorReadingInfo(sensorClass, sensorIndex, overload, value);
            } else {
                return null;
            }
        }

        #endregion
    }
}
