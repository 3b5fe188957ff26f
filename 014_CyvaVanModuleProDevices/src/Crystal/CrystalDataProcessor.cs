/*
 * Acts as the fan-device data processor for Crystal hardware and differs from its base only in how
 * output buffers are built: each command code is handed to CrystalOutputBufferBuilder.
 */
namespace CyvaVan.Module.ProDevices.Crystal
{
    using CyvaVan.Module.ProDevices.Common;
    using CyvaVan.Module.ProDevices.Common.FanDevice;

    internal class CrystalDataProcessor : ProFanDeviceDataProcessor
    {
        #region Constructors and Destructors

        public CrystalDataProcessor(ProDeviceHidCommunicationHandler hidCommunicationHandler)
            : base(hidCommunicationHandler)
        {
        }

        #endregion

        #region Protected Methods

        protected override ProDeviceOutputBufferBuilder CreateOutputBuilderForCommand(byte code)
        {
            return CrystalOutputBufferBuilder.CreateOutputBuilderForCommand(code);
        }

        #endregion
    }
}
