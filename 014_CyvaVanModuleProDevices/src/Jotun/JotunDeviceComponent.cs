/*
 * Exposes the connected Jotun devices to the host through a provider that enumerates them. Sensor
 * polling, presets and fan and LED overrides go to every device, while control data and external
 * temperatures go to the device with the matching serial number. Firmware updates run through the
 * bootloaders. Polling and firmware update open bootloaders one at a time inside using blocks, so
 * each handle is released before the next is opened.
 */
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Module.ProDevices.Common;
using HidSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyvaVan.Module.ProDevices.Jotun
{
    internal class JotunDeviceComponent : IDeviceComponent, IPresetable, IDeviceArrivalComponent
    {
        private readonly JotunDevicesProvider devicesProvider;

        public JotunDeviceComponent( IProDeviceCommunicationProvider communicator,
            IInitialDevicesSettingsMonitor initialDeviceMonitor )
        {
            devicesProvider = new JotunDevicesProvider( new JotunDeviceFactory( communicator ), initialDeviceMonitor );
        }

        /// <summary>
        /// Each device and each bootloader is handled inside its own try, so one failure does not
        /// stop the rest. All collected errors are thrown together as an AggregateException after
        /// everything has been visited.
        /// </summary>
        public async Task Accept( ISensorVisitor visitor )
        {
            var exceptions = new List<Exception>();

            foreach( var dev in devicesProvider.GetDevices() )
            {
                try
                {
                    await dev.Accept( visitor, GroupsServiceProvider.Instance.GroupsService );
                    // Runs only after the device has reported to the visitor, and is skipped when
                    // Accept throws.
                    dev.UpdateExternalTemperature();
                }
                catch( Exception e )
                {
                    exceptions.Add( e );
                }
            }

            // Pruning happens once per call, after every device has been polled and before
            // bootloaders are enumerated.
            devicesProvider.RemoveDisconnectedDevices();

            foreach( HidDevice b in devicesProvider.EnumerateBootloaders() )
            {
                try
                {
                    using( var bootloader = devicesProvider.OpenBootloaderDevice( b ) )
                    {
                        // A bootloader handle can open without a Bootloader object, and then
                        // nothing is reported for it.
                        if( bootloader.Bootloader != null )
                        {
                            bootloader.Bootloader.Accept( visitor );
                        }
                    }
                }
                catch( Exception e )
                {
                    exceptions.Add( e );
                }
            }

            if( exceptions.Count > 0 )
            {
                throw new AggregateException( exceptions );
            }
        }

        public void SetDevicePreset()
        {
            // Only devices that also implement IPresetable receive the preset; the rest are
            // skipped.
            foreach( IJotunDevice device in devicesProvider.GetDevices() )
            {
                IPresetable presetable = device as IPresetable;
                if( presetable != null )
                {
                    presetable.SetDevicePreset();
                }
            }
        }

        public void ProcessControlData( DeviceCommunicationData data )
        {
            // Data for any other device type is ignored, as is a serial number the provider does
            // not return a device for.
            if( data.DeviceInfo.DeviceTypeInfo.Equals( JotunDeviceDefinition.DistinguishInfo )
                || data.DeviceInfo.DeviceTypeInfo.Equals( JotunDeviceDefinition.LedDistinguishInfo ) )
            {
                var dev = devicesProvider.GetDevice( data.DeviceInfo.SerialNumber );
                if( dev != null )
                {
                    dev.ProcessControlData( data );
                }
            }
        }

        public void ProcessExternalTemperatureData( DeviceCommunicationData data )
        {
            if( data.DeviceInfo.DeviceTypeInfo.Equals( JotunDeviceDefinition.DistinguishInfo )
                || data.DeviceInfo.DeviceTypeInfo.Equals( JotunDeviceDefinition.LedDistinguishInfo ) )
            {
                var dev = devicesProvider.GetDevice( data.DeviceInfo.SerialNumber );
                if( dev != null )
                {
                    dev.ProcessExternalTemperatureData( data );
                }
            }
        }

        public void SetAllFans100Percents()
        {
            foreach( var dev in devicesProvider.GetDevices() )
            {
                dev.SetAllFans100Percents();
            }
        }

        public void SetAllLeds( IReadableSettings settings, RgbColor color )
        {
            foreach( IJotunDevice dev in devicesProvider.GetDevices() )
            {
                dev.SetAllLeds( settings, color );
            }
        }

        /// <summary>
        /// Every bootloader is opened and closed in turn, and only the one whose serial equals the
        /// requested serial runs the update. Unlike Accept, this method lets exceptions reach the
        /// caller.
        /// </summary>
        public void UpdateFirmware( DeviceCommunicationData data, ISensorVisitor progressDataVisitor )
        {
            foreach( HidDevice bootloaderDevice in devicesProvider.EnumerateBootloaders() )
            {
                using( ProBootloaderGuardWrapper<IJotunBootloader> bl =
                    devicesProvider.OpenBootloaderDevice( bootloaderDevice ) )
                {
                    if( ( bl.Bootloader != null ) && ( bl.Bootloader.Serial == data.DeviceInfo.SerialNumber ) )
                    {
                        HandleFirmwareUpdate( bl.Bootloader, data, progressDataVisitor );
                    }
                }
            }
        }

        private void HandleFirmwareUpdate( IJotunBootloader bootloader, DeviceCommunicationData data,
            ISensorVisitor visitor )
        {
            var factory = new DeviceCommunicationDataFactory(
                new CyvaVan.Common.DevicesDefinitions.Common.DeviceInstance( JotunDeviceDefinition.BootloaderDistinguishInfo,
                    bootloader.Serial ), ProDevicePathTokenParser.Instance );

            // The payload bytes carry the firmware file path as a string.
            string path = ByteDataDeserializer.ConvertStringFromBytes( data.Data );

            // Progress arrives as percent values and failures as error strings. Both are wrapped
            // in data tagged with the bootloader's device instance and passed to the visitor, and
            // the call blocks until the update task finishes.
            bootloader.RunFirmwareUpdate( path, progress =>
            {
                visitor.Visit( factory.CreateData( progress,
                    ProDeviceFirmwareUpdateProgressType.Percents ) );
            },
                s =>
                {
                    visitor.Visit( factory.CreateData( s,
                        ProDeviceFirmwareUpdateProgressType.Error ) );
                } ).GetAwaiter().GetResult();
        }

        public Task OnDeviceArrival()
        {
            // Enumeration runs synchronously, so the returned task is already complete.
            devicesProvider.EnumerateDevices( true );

            return CompletedTask.Empty;
        }
    }
}
