#region Using Directives

using System.Threading.Tasks;

using CyvaVan.Common.DevicesDefinitions.Zalvivo;

#endregion

namespace CyvaVan.Devices.Zalvivo.Interface
{
    /// <summary>
    /// Write side of the power supply contract. Every call returns a Task, so the write completes
    /// asynchronously and a caller that needs the new state should await it before reading back
    /// through ISensorReader.
    /// </summary>
    public interface IControllerWriter
    {
        /// <summary>
        /// Sets PMBus Page
        /// </summary>
        /// <param name="page">PMBus page.</param>
        Task SetPage(FlextronicsPageType page);

        /// <summary>
        /// Sets PWM Power.
        /// </summary>
        /// <param name="value">Value.</param>
        Task SetFanPower(byte value);

        /// <summary>
        /// Sets PWM mode.
        /// </summary>
        /// <param name="mode">Mode type.</param>
        Task SetFanMode(FlextronicsNativeFanModeType mode);

        /// <summary>
        /// Sets Output Over Voltage Limit for a given page.
        /// </summary>
        /// <param name="page">PMBus.</param>
        /// <param name="value">Value.</param>
        Task SetOutputOverVoltageLimit(FlextronicsPageType page, int value);

        /// <summary>
        /// Sets 12V Over Current Protection Enabled.
        /// </summary>
        /// <param name="index">Index of the 12V Output.</param>
        /// <param name="enabled">Enabled value.</param>
        Task Set12VOutputOverCurrentPotectionEnabled(byte index, bool enabled);

        /// <summary>
        /// Sets 12V Over Current Limit.
        /// </summary>
        /// <param name="index">Index of the 12V Output.</param>
        /// <param name="value">Value.</param>
        Task Set12VOutputOverCurrentLimit(byte index, int value);

        /// <summary>
        /// Sets the OCP Mode
        /// </summary>
        /// <param name="enabled">OCP Mode value.</param>
        Task SetOCPMode(FlextronicsOCPMode enabled);
    }
}
