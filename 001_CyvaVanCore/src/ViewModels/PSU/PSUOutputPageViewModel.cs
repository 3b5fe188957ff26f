/*
 * Builds one output rail page (12V, 5V or 3.3V) holding voltage, current and power sensors. The
 * title key passed in picks both the short channel label used in sensor names and the block of
 * sensor order numbers. Unknown keys give an empty label and order number -1.
 */
namespace CyvaVan.Core.ViewModels.PSU
{
    using CyvaVan.Core.Services;
    using CyvaVan.Core.ViewModels.Sensors;

    public class PSUOutputPageViewModel : PSUPageViewModelBase
    {
        private const string Output12V = "12V";
        private const string Output5V = "5V";
        private const string Output3dot3V = "3.3V";

        private readonly IAppCommonServices appCommonServices;

        public PSUOutputPageViewModel(PSUDeviceViewModelBase parentDevice, string displayNameKey, IAppCommonServices appCommonServices)
            : base(parentDevice, displayNameKey)
        {
            this.appCommonServices = appCommonServices;

            // `ShortName` carries only the channel label, such as "12V". The full name adds the
            // localized sensor type.
            this.VoltageSensor = new PsuVoltageSensorViewModel(
                parentDevice,
                appCommonServices,
                this.GetVoltageName(displayNameKey, SensorType.VoltageSensor),
                true,
                this.GetSensorOrderNumber(displayNameKey, SensorType.VoltageSensor))
                                     {
                                         ShortName = this.GetVoltageChannelName(displayNameKey)
                                     };

            this.CurrentSensor = new CurrentSensorViewModel(
                parentDevice,
                appCommonServices,
                this.GetVoltageName(displayNameKey, SensorType.CurrentSensor),
                true,
                this.GetSensorOrderNumber(displayNameKey, SensorType.CurrentSensor));

            this.PowerSensor = new PowerSensorViewModel(
                parentDevice,
                appCommonServices,
                this.GetVoltageName(displayNameKey, SensorType.PowerSensor),
                true,
                this.GetSensorOrderNumber(displayNameKey, SensorType.PowerSensor));
        }

        public VoltageSensorViewModel VoltageSensor { get; private set; }

        public CurrentSensorViewModel CurrentSensor { get; private set; }

        public PowerSensorViewModel PowerSensor { get; private set; }

        /// <summary>
        /// Example: key "PSUExpandedTileTitle.5V" with a sensor type gives "5V" plus a space plus
        /// the localized text for that type's name. An unknown key leaves a leading space.
        /// </summary>
        private string GetVoltageName(string nameKey, SensorType sensor)
            => $"{this.GetVoltageChannelName(nameKey)} {this.appCommonServices.StringProvider.GetString(sensor.ToString())}";

        /// <summary>
        /// Matches exact key strings only; any other key, including a differently cased one,
        /// returns empty.
        /// </summary>
        private string GetVoltageChannelName(string nameKey)
        {
            switch (nameKey)
            {
                case "PSUExpandedTileTitle.12V":
                    return Output12V;
                case "PSUExpandedTileTitle.5V":
                    return Output5V;
                case "PSUExpandedTileTitle.3.3V":
                    return Output3dot3V;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Each rail starts a block: 12V at 4, 5V at 7 and 3.3V at 10, offset by the sensor type's
        /// integer value. Example: 12V with a type whose value is 1 gives 5. Elsewhere the main
        /// page uses 2 and 3, and temperature and fan use 13 and 14. Keep these blocks apart when
        /// adding rails or sensor types.
        /// </summary>
        private int GetSensorOrderNumber(string nameKey, SensorType sensor)
        {
            switch (nameKey)
            {
                case "PSUExpandedTileTitle.12V":
                    return 4 + (int)sensor;
                case "PSUExpandedTileTitle.5V":
                    return 7 + (int)sensor;
                case "PSUExpandedTileTitle.3.3V":
                    return 10 + (int)sensor;
                default:
                    return -1;
            }
        }
    }
}
