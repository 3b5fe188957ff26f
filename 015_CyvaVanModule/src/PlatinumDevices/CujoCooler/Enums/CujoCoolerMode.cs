namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Enums
{
    /// <summary>
    /// Cooler mode definitions
    /// </summary>
    public enum CujoCoolerMode
    {
        /// <summary>
        /// CPU + GPU Liquid
        /// </summary>
        LiquidLiquid = 0,
        /// <summary>
        /// CPU Liquid
        /// </summary>
        LiquidAir = 1,
        /// <summary>
        /// GPU Pump fail
        /// </summary>
        GPUPumpFail = 2,
        /// <summary>
        /// GPU Thermistor fail
        /// </summary>
        GPUTermistorFail = 3,
        /// <summary>
        /// GPU Pump and Thermistor fail
        /// </summary>
        GPUPumpAndTermistorFail = 4,
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 5
    }
}
