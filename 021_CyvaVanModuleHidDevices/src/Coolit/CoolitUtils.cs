using System;
using System.Globalization;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Coolit;

namespace CyvaVan.Module.HidDevices.Coolit
{
    public static class CoolitUtils
    {
        /// <summary>
        /// The USB product id every Coolit device answers on.
        /// </summary>
        public const string CoolitPid = "0c04";

        public static string GetPid(CoolitModel model)
        {
            return CoolitPid + ((byte)model).ToString("x2");
        }

        /// <summary>
        /// "0c043c" gives H100i. A product id without a known model byte throws.
        /// </summary>
        public static CoolitModel GetModelFromPid(string pid)
        {
            byte id;
            if (pid != null && pid.Length == 6 && pid.StartsWith(CoolitPid)
                && byte.TryParse(pid.Substring(4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out id)
                && Enum.IsDefined(typeof(CoolitModel), id))
            {
                return (CoolitModel)id;
            }

            throw new ArgumentOutOfRangeException(nameof(pid), pid, "Not a Coolit model");
        }

        /// <summary>
        /// "Fan #1" for the fan on the first port; device-wide values keep their type name.
        /// </summary>
        public static string GetCoolitSensorName(CoolitSensorType type, CoolitSensorAddress address, CoolitModel model)
        {
            string name;
            switch (type)
            {
                case CoolitSensorType.FanRpm:
                    name = SensorDefaultNames.FanSpeed;
                    break;
                case CoolitSensorType.PumpRpm:
                    name = SensorDefaultNames.Pump;
                    break;
                case CoolitSensorType.Temperature:
                    name = SensorDefaultNames.Temperature;
                    break;
                case CoolitSensorType.Led:
                case CoolitSensorType.LedColor:
                    name = SensorDefaultNames.Led;
                    break;
                default:
                    return type.ToString();
            }

            // Models with one sensor of a kind name it without a number.
            return GetMaxSensorsCount(model, type) > 1 ? string.Format("{0} #{1}", name, (int)address - GetFirstPort(model, type) + 1) : name;
        }

        /// <summary>
        /// Fans and pumps share one set of speed channels: the pump's channel follows the fans'.
        /// </summary>
        public static int GetFirstPort(CoolitModel model, CoolitSensorType type)
        {
            return type == CoolitSensorType.PumpRpm ? GetMaxSensorsCount(model, CoolitSensorType.FanRpm) : 0;
        }

        /// <summary>
        /// Ports of each kind per model: coolers have a pump, a liquid temperature and one LED;
        /// the fan hubs (cooling nodes, Whiptail) have only fan and temperature ports.
        /// </summary>
        public static int GetMaxSensorsCount(CoolitModel model, CoolitSensorType type)
        {
            var isHub = model == CoolitModel.Whiptail || model == CoolitModel.CoolingNode8 || model == CoolitModel.CoolingNode16 || model == CoolitModel.CoolingNode32;
            switch (type)
            {
                case CoolitSensorType.FanRpm:
                    if (isHub)
                    {
                        return model == CoolitModel.Whiptail ? 6 : 5;
                    }

                    if (model == CoolitModel.EliteAcPump)
                    {
                        return 0;
                    }

                    return model == CoolitModel.EliteAcPumpH150i ? 3 : 2;
                case CoolitSensorType.PumpRpm:
                    return isHub ? 0 : 1;
                case CoolitSensorType.Temperature:
                    return isHub ? 4 : 1;
                case CoolitSensorType.Led:
                case CoolitSensorType.LedColor:
                    return isHub && model != CoolitModel.Whiptail ? 0 : 1;
                default:
                    return 1;
            }
        }
    }
}
