namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
    /// <summary>
    /// Interface that allow to check which type of chart is currently used.
    /// </summary>
    public interface IDoubleChartFanModel
    {
        /// <summary>
        /// Checks whether interactive or value history chart is currently used.
        /// </summary>
        /// <returns>FanChartType</returns>
        FanChartType CurrentChartType();
    }
}
