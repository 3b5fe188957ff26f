#region Using Directives

using System.Threading.Tasks;

using CyvaVan.Common.DevicesDefinitions.Zalvivo;

#endregion

namespace CyvaVan.Devices.Zalvivo.Interface
{
    /// <summary>
    /// Read side of the power supply contract. Values come back as doubles in whatever units the
    /// implementation converts to. The overloads without a page read whatever page is currently
    /// selected, so an unawaited SetPage can change which rail they report. The page overloads name
    /// the rail explicitly, and the 12V methods take an output index. A byte index can go up to
    /// 255, but this contract does not say how many 12V outputs a device has. GetFanPower returns a
    /// byte, matching the value taken by IControllerWriter.SetFanPower, so a reading can be written
    /// back unchanged. IsSingleRailCompatible should be checked before relying on single rail
    /// behaviour through SetOCPMode.
    /// </summary>
    public interface ISensorReader
    {
        #region Voltage Management

        /// <summary>
        /// Gets Voltage Vbus.
        /// </summary>
        Task<double> GetVoltageVbus();

        /// <summary>
        /// Gets Voltage In.
        /// </summary>
        Task<double> GetVoltageIn();

        /// <summary>
        /// Gets Current In.
        /// </summary>
        Task<double> GetCurrentIn();

        /// <summary>
        /// Gets Power In.
        /// </summary>
        Task<double> GetPowerIn();

        /// <summary>
        /// Gets Voltage Out.
        /// </summary>
        Task<double> GetVoltageOut();

        /// <summary>
        /// Gets Current Out.
        /// </summary>
        Task<double> GetCurrentOut();

        /// <summary>
        /// Gets Power Out.
        /// </summary>
        Task<double> GetPowerOut();

        /// <summary>
        /// Gets Voltage Out for a given page.
        /// </summary>
        /// <param name="page">PMBus page.</param>
        Task<double> GetVoltageOut(FlextronicsPageType page);

        /// <summary>
        /// Gets Current Out for a given page.
        /// </summary>
        /// <param name="page">PMBus page.</param>
        Task<double> GetCurrentOut(FlextronicsPageType page);

        /// <summary>
        /// Gets Power Out for a given page.
        /// </summary>
        /// <param name="page">PMBus page.</param>
        Task<double> GetPowerOut(FlextronicsPageType page);

        /// <summary>
        /// Gets the PMBus Total Power 
        /// </summary>
        Task<double> GetPMBusTotalPower();

        /// <summary>
        /// Gets 12V Current Out.
        /// </summary>
        /// <param name="index">Index of the 12V Output.</param>
        Task<double> Get12VOutputCurrent(byte index);

        /// <summary>
        /// Gets 12V Power Out.
        /// </summary>
        /// <param name="index">Index of the 12V Output.</param>
        Task<double> Get12VOutputPower(byte index);

        /// <summary>
        /// Gets 12V Over Current Limit.
        /// </summary>
        /// <param name="index">Index of the 12V Output.</param>
        Task<double> Get12VOutputOverCurrentLimit(byte index);

        /// <summary>
        /// Gets 12V Over Current Protection Enabled.
        /// </summary>
        /// <param name="index">Index of the 12V Output.</param>
        Task<bool> Get12VOutputOverCurrentPotectionEnabled(byte index);

        /// <summary>
        /// Gets Over Voltage Fault Limit for a given page.
        /// </summary>
        /// <param name="page">PMBus page.</param>
        Task<double> GetOverVoltageFaultLimitOut(FlextronicsPageType page);

        /// <summary>
        /// Gets Under Voltage Fault Limit for a given page.
        /// </summary>
        /// <param name="page">PMBus page.</param>
        Task<double> GetUnderVoltageFaultLimitOut(FlextronicsPageType page);

        #endregion Voltage Management

        /// <summary>
        /// Gets Temperature for a given type.
        /// </summary>
        /// <param name="temperature">Temperature type.</param>
        Task<double> GetTemperature(FlextronicsTemperatureType temperature);

        /// <summary>
        /// Get Device Model.
        /// </summary>
        Task<string> GetDeviceModel();

        /// <summary>
        /// Get Firmware version.
        /// </summary>
        Task<string> GetFirmwareVersion();

        /// <summary>
        /// Tells if the product is compatible with the Single Rail mode.
        /// </summary>
        Task<bool> IsSingleRailCompatible();

        /// <summary>
        /// Gets PWM power.
        /// </summary>
        Task<byte> GetFanPower();

        /// <summary>
        /// Gets PWM Mode.
        /// </summary>
        Task<FlextronicsNativeFanModeType> GetFanMode();

        /// <summary>
        /// Gets Fan Speed.
        /// </summary>
        Task<double> GetFanSpeed();
    }
}
