/*
 * Builds DRAM LED command packets from LED sync settings.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Dram;
using CyvaVan.Common.Shared.DataSerialization.Dram;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;

namespace CyvaVan.Common.Shared.DevicesData
{
    public class DramCommunicationDataHelper
    {
        private static readonly DramPathTokenParser TokenParser = DramPathTokenParser.Instance;

        /// <summary>
        /// Uses DramControllerType.Led as the default controller type.
        /// </summary>
        public static DeviceCommunicationData CreateLedCommunicationDataFromSettings(DramBaseLedSyncSetSettings settings, DeviceInstance parent, DramLedType ledType)
        {
            return CreateLedCommunicationDataFromSettings(settings, parent, DramControllerType.Led, ledType);
        }

        public static DeviceCommunicationData CreateLedCommunicationDataFromSettings(DramBaseLedSyncSetSettings settings, DeviceInstance parent, DramControllerType controllerType, DramLedType ledType)
        {
            // The parent device is passed in by the caller rather than taken from the settings.
            // The token combines the controller type with the LED type.
            var data = settings.ToBytes();
            return new DeviceCommunicationData(parent, TokenParser.CreateToken(controllerType, ledType), data);
        }
    }
}
