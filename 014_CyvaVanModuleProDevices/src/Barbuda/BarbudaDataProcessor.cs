namespace CyvaVan.Module.ProDevices.Barbuda
{
    using CyvaVan.Module.ProDevices.Common;
    using CyvaVan.Module.ProDevices.Common.FanDevice;

    /// <summary>
    /// BarbudaDataProcessor class.
    /// </summary>
    internal class BarbudaDataProcessor : ProFanDeviceDataProcessor
    {
        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="BarbudaDataProcessor"/> class.
        /// </summary>
        /// <param name="hidCommunicationHandler"><see cref="ProDeviceHidCommunicationHandler"/> as hidCommunicationHandler.</param>
        public BarbudaDataProcessor(ProDeviceHidCommunicationHandler hidCommunicationHandler) : base(hidCommunicationHandler)
        {
        }

        /// <summary>
        /// CreateOutputBuilderForCommand.
        /// </summary>
        /// <param name="code"><see cref="byte"/> as code.</param>
        /// <returns><see cref="ProDeviceOutputBufferBuilder"/>.</returns>
        protected override ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code)
        {
            // Every command this processor sends is built with the Barbuda buffer layout and size.
            return BarbudaOutputBufferBuilder.CreateOutputBuilderForCommand(code);
        }
        #endregion
    }
}
