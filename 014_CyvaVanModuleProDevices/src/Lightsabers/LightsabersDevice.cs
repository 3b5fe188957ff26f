/*
 * Represents a lightsaber in normal mode as a single-channel pro device whose HID traffic passes
 * through a LightsabersDataProcessor. The constructor builds the LED instance key from the device
 * distinguish info and serial, then uses it for the LED data factory and the protocol read.
 */
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Module.ProDevices.Common.SingleChannel;
using CyvaVan.Module.ProDevices.Common;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Lightsabers
{
	internal class LightsabersDevice : SingleChannelProDevice, ILightsabersDevice
    {
        internal LightsabersDevice(HidDevice hidDevice, IProDevicesProviderBase provider, IProDeviceCommunicationProvider communicator) : base(provider, new LightsabersDataProcessor(new ProDeviceHidCommunicationHandler(hidDevice)), communicator)
        {
            // The key must be set first, because the data factory and ReadProtocol below both use
            // it.
            LedInstanceKey = new DeviceInstance(LightsabersDeviceDefinition.DistinguishInfo, Serial);

            ledDataFactory = new DeviceCommunicationDataFactory(LedInstanceKey, ProDevicePathTokenParser.Instance);
            ReadProtocol(LedInstanceKey.DeviceTypeInfo);
        }

        protected override void HandleAutodetect(byte[] bytes)
        {
            DataWriter.StartLedAutodetection(ProDeviceLedStripIndexType.Index0);
            // Blocks the calling thread for 250 ms between starting autodetection and reading the
            // results, both on LED strip index 0.
            Task.Delay(250).GetAwaiter().GetResult();
            AutodetectCompletedNotificationService.Notify(LedInstanceKey, DataReader.ReadLedAutodetectionResults(ProDeviceLedStripIndexType.Index0), 0);
        }
    }
}
