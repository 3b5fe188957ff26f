using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DevicesData;

namespace CyvaVan.Module.Common
{
    /// <summary>
    /// A device component that reports and takes control data. Control data whose path names an
    /// external temperature setting carries a temperature for the devices; the rest are settings.
    /// </summary>
    public abstract class BaseControlledComponent : BaseComponent, IDeviceControl
    {
        protected BaseControlledComponent(BaseDevicePathTokenParser tokenParser)
        {
            TokenParser = tokenParser;
        }

        protected BaseDevicePathTokenParser TokenParser { get; private set; }

        public Task ProcessControlData(DeviceCommunicationData data)
        {
            if (TokenParser.GetEnumValue<ExternalTemperatureSetting>(data.DevicePathToken) != ExternalTemperatureSetting.None)
            {
                return InternalProcessExternalTemperatureData(data);
            }
            return InternalProcessControlData(data);
        }

        protected abstract Task InternalProcessControlData(DeviceCommunicationData data);

        protected abstract Task InternalProcessExternalTemperatureData(DeviceCommunicationData data);
    }
}
