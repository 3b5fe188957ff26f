/*
 * Models a DRAM module in the device cache: it turns incoming communication records into device
 * state and builds outgoing byte payloads for LED settings, direct lighting, triggers, time sync
 * and firmware updates. ProcessData reads the LED type from the device path token, and most
 * outgoing tokens reuse that stored LedType. The isInDirectNow flag is shared between
 * SetDirectLight, which sets it, and LED settings processing, which clears it. Timestamps sent to
 * the device are offsets from the current UTC milliseconds, not absolute times.
 */
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Dram;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Dram;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.DeviceCache.Items.Devices.Interfaces;
using CyvaVan.DeviceCache.Items.Sensors;
using CyvaVan.DeviceCache.Items.Settings;
using CyvaVan.DeviceCache.Items.Settings.DirectLight;
using CyvaVan.DeviceCache.Items.Settings.Led;
using Newtonsoft.Json;

namespace CyvaVan.DeviceCache.Items.Devices
{
    public class DramDevice : BaseFirmwareUpdateSupportedDevice, ITimestampSyncSupported, ITriggerActionSupported, IDirectLightSupported
    {
        /// <summary>
        /// Keys into the Capabilities dictionary that ProcessData fills from device responses.
        /// </summary>
        private const string CuePidKey = "cue-pid";
        private const string SlotIndexKey = "slot-index";
        private const string SlotsCountKey = "slots-count";
        private const string ManufacturerKey = "manufacturer";
        /// <summary>
        /// Set to true by SetDirectLight and reset to false whenever LED sensor settings are
        /// processed.
        /// </summary>
        private bool isInDirectNow;

        /// <summary>
        /// Capabilities starts empty; ProcessData adds entries as the matching responses arrive.
        /// </summary>
        public DramDevice(string id, ICommunicationProvider communicationProvider) : base(id, communicationProvider)
        {
            Capabilities = new Dictionary<string, object>();
        }

        [JsonIgnore]
        public DramLedType LedType { get; set; }

        [JsonIgnore]
        public System.Type DirectLightType
        {
            get
            {
                return typeof(DramDeviceDirectLight);
            }
        }

        [JsonIgnore]
        public bool IsInDirectNow
        {
            get
            {
                return isInDirectNow;
            }
        }

        /// <summary>
        /// Each record's path token picks the sensor type; records whose type matches no case are
        /// ignored.
        /// </summary>
        public override void ProcessData(DeviceCommunicationData[] data)
        {
            foreach (var response in data)
            {
                var type = DramPathTokenParser.Instance.GetEnumValue<DramSensorType>(response.DevicePathToken);
                ByteDataDeserializer.ConvertNameFromBytes<float>(response.Data);

                switch (type)
                {
                    case DramSensorType.DeviceName:
                    {
                        DeviceName = response.Data.ConvertStringFromBytes();

                        // Gives a fallback value of Pid * 0x100 only when no LED response has set
                        // one yet; the Led case always overwrites it with the LED type added.
                        if (!Capabilities.ContainsKey(CuePidKey))
                        {
                            Capabilities[CuePidKey] = Pid * 0x100;
                        }

                        break;
                    }

                    case DramSensorType.Temperature:
                        ProcessSensor(SensorType.Temperature, 0, 
                            response.Data.ConvertFloatFromBytes());
                        break;

                    case DramSensorType.Led:
                        // LedType is taken from the same path token, so later tokens built from
                        // LedType depend on an Led response having been processed first.
                        LedType = DramPathTokenParser.Instance.GetEnumValue<DramLedType>(response.DevicePathToken);
                        Capabilities[CuePidKey] = GetCuePid(LedType);

                        ProcessSensor<string>(SensorType.Led, 0, null);
                        break;

                    case DramSensorType.SlotIndex:
                        // The first data byte is the slot index and the second is the slot count;
                        // the data must hold at least two bytes.
                        Capabilities[SlotIndexKey] = response.Data[0];
                        Capabilities[SlotsCountKey] = response.Data[1];
                        break;

                    case DramSensorType.FirmwareError:
                        GlobalLocator.DeviceCache.FirmwareUpdateError(this, "Update error");
                        break;
                    case DramSensorType.FirmwareProgress:
                        // A progress byte of 100 reports completion; any other value is forwarded
                        // as progress.
                        var progress = response.Data[0];

                        if (progress == 100)
                        {
                            GlobalLocator.DeviceCache.FirmwareUpdateCompleted(this);
                        }
                        else
                        {
                            GlobalLocator.DeviceCache.FirmwareUpdateProgress(this, progress);
                        }

                        break;

                    case DramSensorType.FirmwareVersion:
                        FirmwareVersion = response.Data.ConvertStringFromBytes();
                        break;

                    case DramSensorType.BootloaderVersion:
                        BootloaderVersion = response.Data.ConvertStringFromBytes();
                        break;

                    case DramSensorType.Manufacturer:
                        Capabilities[ManufacturerKey] = response.Data.ConvertStringFromBytes();
                        break;
                }
            }
        }
        /// <summary>
        /// Sends an eight-byte offset from now rather than the absolute timestamp; see
        /// GetTimestamp.
        /// </summary>
        public void TimestampSync(long timestamp)
        {
            var ts = GetTimestamp(timestamp);

            var data = new DeviceCommunicationData(GetDeviceInstance(), 
                DramPathTokenParser.Instance.CreateToken(DramControllerType.Sync, LedType), 
                System.BitConverter.GetBytes(ts));

            SendCommunicationData(data);
        }

        /// <summary>
        /// Packs x, y and waveIndex as three consecutive four-byte fields at offsets 0, 4 and 8 of
        /// a 12-byte payload.
        /// </summary>
        public void TriggerAction(int x, int y, int waveIndex)
        {
            var bytes = new byte[12];

            System.Buffer.BlockCopy(ByteDataSerializer.ConvertToBytes(x), 0, bytes, 0, 4);
            System.Buffer.BlockCopy(ByteDataSerializer.ConvertToBytes(y), 0, bytes, 4, 4);
            System.Buffer.BlockCopy(ByteDataSerializer.ConvertToBytes(waveIndex), 0, bytes, 8, 4);

            var data = new DeviceCommunicationData(GetDeviceInstance(), 
                DramPathTokenParser.Instance.CreateToken(DramControllerType.TriggerAction, LedType),
                bytes);

            SendCommunicationData(data);
        }

        public void TriggerVisualizer(int columnHeight)
        {
            // Integer division makes this 33 milliseconds.
            const int Milliseconds40FpsRefreshRate = 1000 / 30;
            var bytes = new byte[9];

            // Uses local time, unlike GetTimestamp, which works from UtcNow.
            var now = System.DateTime.Now;
            var ts = now.AddMilliseconds(Milliseconds40FpsRefreshRate);

            // The first eight bytes hold the ticks of the target time; byte 8 holds the column
            // height, so heights above 255 keep only their low byte.
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(ts.Ticks), 0, bytes, 0, 8); 
            bytes[8] = (byte)columnHeight;

            var data = new DeviceCommunicationData(GetDeviceInstance(),
                DramPathTokenParser.Instance.CreateToken(DramControllerType.TriggerVisualizer, LedType),
                bytes);

            SendCommunicationData(data);
        }

        /// <summary>
        /// Each pair becomes a separate message, in list order; an empty list still switches the
        /// device into direct mode without sending anything.
        /// </summary>
        public void SetDirectLight(List<SensorDirectLightPair> directLights)
        {
            isInDirectNow = true;

            foreach (var directLight in directLights)
            {
                SendCommunicationData(HandleDirectLight(directLight));
            }
        }

        /// <summary>
        /// The device has no device-level settings type, so device settings are never produced (see
        /// ProcessSettingsForDevice).
        /// </summary>
        protected override System.Type InternalGetDeviceSettings()
        {
            return null;
        }

        /// <summary>
        /// Only LED sensors have a settings type, chosen by LedType; RgbProSp shares the RgbPro
        /// settings, and other sensors or unknown LED types get null.
        /// </summary>
        protected override System.Type InternalGetSensorSettings(SensorType type)
        {
            switch (type)
            {
                case SensorType.Led:
                    switch (LedType)
                    {
                        case DramLedType.RgbProSp:
                        case DramLedType.RgbPro:
                            return typeof(DramRgbProLedSettings);
                        case DramLedType.Rgb:
                            return typeof(DramRgbLedSettings);
                        case DramLedType.SingleColor:
                            return typeof(DramSingleLedSettings);
                    }
                    break;
            }

            return null;
        }

        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForDevice(BaseSettings settingPair)
        {
            yield break;
        }

        /// <summary>
        /// The three handlers are iterators, so their casts and serialization run only when the
        /// returned sequence is enumerated; the direct-mode flag, by contrast, is cleared at once.
        /// </summary>
        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForSensor(SensorSettingPair settingPair)
        {
            switch (settingPair.Sensor.SensorType)
            {
                case SensorType.Led:
                    // Leaving direct mode happens for any LED setting, even when the LED type
                    // matches no case below and nothing is sent.
                    isInDirectNow = false;

                    switch (LedType)
                    {
                        case DramLedType.RgbProSp:
                        case DramLedType.RgbPro:
                            return HandleRgbProLed(settingPair);

                        case DramLedType.Rgb:
                            return HandleRgbLed(settingPair);

                        case DramLedType.SingleColor:
                            return HandleSingleLed(settingPair);
                    }
                    break;
            }

            // Non-LED sensors and unrecognized LED types produce an empty sequence.
            return new DeviceCommunicationData[0];
        }

        protected internal override DeviceCommunicationData ProcessExternalTemperatureForSensor(
            BaseSensor sensor, ITemperatureBasedSettings settings)
        {
            // External temperature always goes to the LED token.
            return GetExternalTemperatureCommunicationData(sensor, settings,
                DramPathTokenParser.Instance.CreateToken(ExternalTemperatureSetting.Led));
        }

        /// <summary>
        /// Sends a single firmware update message built from the path.
        /// </summary>
        protected override void OnFirmwareUpdate(string path)
        {
            SendCommunicationData(HandleFirmwareUpdate(path));
        }

        /// <summary>
        /// Layout is a 16-byte bounding box followed by eight bytes per point, and assumes each
        /// coordinate serializes to four bytes.
        /// </summary>
        private byte[] GetGeometryBytes(DramRgbProLedGeometry geometry)
        {
            var geometryPoints = geometry.Points;

            // Four bounding values plus two values per point, four bytes each; three points give
            // ((3 * 2) + 4) * 4 = 40 bytes.
            var geometryByteCount = ((geometryPoints.Count * 2) + 4) * 4;
            var geometryTopLeftXbytes = ByteDataSerializer.ConvertToBytes(geometry.TopLeftX);
            var geometryTopLeftYbytes = ByteDataSerializer.ConvertToBytes(geometry.TopLeftY);
            var geometryBottomRightXbytes = ByteDataSerializer.ConvertToBytes(geometry.BottomRightX);
            var geometryBottomRightYbytes = ByteDataSerializer.ConvertToBytes(geometry.BottomRightY);

            var geometryBytes = new byte[geometryByteCount];

            System.Buffer.BlockCopy(geometryTopLeftXbytes, 0, geometryBytes, 0, geometryTopLeftXbytes.Length);
            System.Buffer.BlockCopy(geometryTopLeftYbytes, 0, geometryBytes, 4, geometryTopLeftYbytes.Length);
            System.Buffer.BlockCopy(geometryBottomRightXbytes, 0, geometryBytes, 8, geometryBottomRightXbytes.Length);
            System.Buffer.BlockCopy(geometryBottomRightYbytes, 0, geometryBytes, 12, geometryBottomRightYbytes.Length);

            for (var i = 0; i < geometryPoints.Count; i++)
            {
                var pointXbytes = ByteDataSerializer.ConvertToBytes(geometryPoints[i].X);
                var pointYbytes = ByteDataSerializer.ConvertToBytes(geometryPoints[i].Y);

                // Point i starts at 16 + i * 8, with Y four bytes after X; for three points they
                // sit at 16, 24 and 32.
                System.Buffer.BlockCopy(pointXbytes, 0, geometryBytes, 16 + (i * 8), pointXbytes.Length);
                System.Buffer.BlockCopy(pointYbytes, 0, geometryBytes, 16 + ((i * 8) + 4), pointYbytes.Length);
            }

            return geometryBytes;
        }

        private IEnumerable<DeviceCommunicationData> HandleRgbProLed(SensorSettingPair setting)
        {
            var ledSettings = setting.Settings as DramRgbProLedSettings;

            // Null lists are replaced with empty ones so the payload can be built without null
            // checks.
            var colors = (ledSettings.Colors ?? new List<string>()).Select(RgbColor.ConvertFromStringFormat).ToList();
            var temperatures = (ledSettings.Temperatures ?? new List<int>()).ToList();
            var modules = (ledSettings.SyncModules ?? new List<int>()).ToArray();
            var geometries = (ledSettings.Geometries ?? new List<DramRgbProLedGeometry>()).ToList();

            var settings = new DramRgbProSettings
            {
                ColorMode = colors.Count > 0 ? DramRgbProColorMode.Static : DramRgbProColorMode.Random,
                RandomSeed = ledSettings.RandomSeed,
                Direction = (DramRgbProDirection)(byte)ledSettings.Direction,
                EffectType = (DramRgbProEffectType)(byte)ledSettings.EffectType,
                Brightness = (byte)ledSettings.Brightness,
                IsBrightnessOnly = ledSettings.IsBrightnessOnly,
                Colors = colors.ToArray(),
                Temperatures = temperatures.ToArray(),
                Speed = (DramRgbProEffectSpeed)(byte)ledSettings.Speed,
                StartTimestamp = GetTimestamp((long)ledSettings.StartTimestamp),
                SyncModules = modules,
                Geometries = 
                    geometries.Where(g => modules.Contains(g.Index))
                        .Select(g => new DramRgbProGeometrySettings
                        {
                            SlotIndex = (byte)g.Index,
                            ModeOption = g.ModeOption,
                            Geometry = GetGeometryBytes(g)
                        }).ToArray()
            };

            // Unlike the Rgb and SingleColor handlers, this token uses the stored LedType, so
            // RgbPro and RgbProSp keep their own type.
            yield return new DeviceCommunicationData(
                GetDeviceInstance(), 
                DramPathTokenParser.Instance.CreateToken(DramControllerType.Led, LedType), 
                settings.ConvertToBytes());
        }

        private IEnumerable<DeviceCommunicationData> HandleRgbLed(SensorSettingPair setting)
        {
            var ledSettings = setting.Settings as DramRgbLedSettings;
            var colors = ledSettings.Colors.Select(RgbColor.ConvertFromStringFormat).ToList();

            // This device's own Index is appended when missing, so the module list always includes
            // itself.
            var modules = ledSettings.SyncModules.ToList();
            if (!modules.Contains(Index))
            {
                modules.Add(Index);
            }

            // Header bytes 0 to 7, then seven three-byte color slots from 8 to 28, then one byte
            // per module from 29; with modules 1 and 2 plus this device as 3 the buffer is 32
            // bytes.
            var buffer = new byte[29 + modules.Count];
            buffer[0] = (byte)ledSettings.Mode;
            buffer[1] = (byte)ledSettings.Brightness;
            buffer[2] = (byte)ledSettings.Speed;
            buffer[3] = (byte)ledSettings.Speed;
            buffer[4] = (byte)ledSettings.SyncDelay;
            buffer[5] = (byte)ledSettings.SyncDirection;
            buffer[6] = System.Convert.ToByte(ledSettings.SyncModules.Count > 1);
            // This count is taken from the settings list and is not capped at seven.
            buffer[7] = (byte)ledSettings.Colors.Count;

            // Colors beyond the seventh are not written; unused slots stay zero.
            for (var i = 0; i < 7; i++)
            {
                if (colors.Count > i)
                {
                    buffer[8 + (i * 3)] = colors[i].Red;
                    buffer[8 + (i * 3) + 1] = colors[i].Green;
                    buffer[8 + (i * 3) + 2] = colors[i].Blue;
                }
            }

            for (int i = 0; i < modules.Count; i++)
            {
                // Each module index is truncated to one byte.
                buffer[29 + i] = (byte)modules[i];
            }

            yield return new DeviceCommunicationData(GetDeviceInstance(), 
                DramPathTokenParser.Instance.CreateToken(DramControllerType.Led, DramLedType.Rgb), buffer);
        }

        /// <summary>
        /// Same header as HandleRgbLed without the color count or color slots, so the module bytes
        /// start at 7.
        /// </summary>
        private IEnumerable<DeviceCommunicationData> HandleSingleLed(SensorSettingPair setting)
        {
            var ledSettings = setting.Settings as DramSingleLedSettings;

            var modules = ledSettings.SyncModules.ToList();
            if (!modules.Contains(Index))
            {
                modules.Add(Index);
            }

            // Three modules, including this device, give a 10-byte buffer.
            var buffer = new byte[7 + modules.Count];
            buffer[0] = (byte)ledSettings.Mode;
            buffer[1] = (byte)ledSettings.Brightness;
            buffer[2] = (byte)ledSettings.Speed;
            buffer[3] = (byte)ledSettings.Speed;
            buffer[4] = (byte)ledSettings.SyncDelay;
            buffer[5] = (byte)ledSettings.SyncDirection;
            buffer[6] = System.Convert.ToByte(ledSettings.SyncModules.Count > 1);

            for (int i = 0; i < modules.Count; i++)
            {
                buffer[7 + i] = (byte)modules[i];
            }

            yield return new DeviceCommunicationData(GetDeviceInstance(), 
                DramPathTokenParser.Instance.CreateToken(DramControllerType.Led, DramLedType.SingleColor), buffer);
        }

        /// <summary>
        /// Byte 0 carries this device's Index, truncated to one byte, followed by the serialized
        /// path.
        /// </summary>
        private DeviceCommunicationData HandleFirmwareUpdate(string path)
        {
            var pathAsBytes = ByteDataSerializer.ConvertToBytes(path);

            var bytes = new byte[pathAsBytes.Length + 1];

            bytes[0] = (byte)Index;
            System.Buffer.BlockCopy(pathAsBytes, 0, bytes, 1, pathAsBytes.Length);

            return new DeviceCommunicationData(GetDeviceInstance(), 
                DramPathTokenParser.Instance.CreateToken(DramControllerType.FirmwareUpdate, LedType), bytes);
        }

        /// <summary>
        /// Turns an absolute millisecond timestamp into an offset from the current UTC milliseconds
        /// reported by DateTimeExt; a time 500 ms in the future gives 500, and a past time gives a
        /// negative value.
        /// </summary>
        private long GetTimestamp(long timestamp)
        {
            return timestamp - DateTimeExt.GetCurrentMilliseconds(System.DateTime.UtcNow);
        }

        /// <summary>
        /// Shifts the Pid left by one byte and adds the LED type's enum value; Pid 5 with an enum
        /// value of 2 gives 5 * 256 + 2 = 1282.
        /// </summary>
        private int GetCuePid(DramLedType ledType)
        {
            return Pid * 0x100 + (int)ledType;
        }

        private DeviceCommunicationData HandleDirectLight(SensorDirectLightPair settings)
        {
            // Expects the DirectLight object to be a DramDeviceDirectLight, matching
            // DirectLightType.
            var directLight = settings.DirectLight as DramDeviceDirectLight;
            List<RgbColor> colors = directLight.Colors.Select(RgbColor.ConvertFromStringFormat).ToList();
            // Eight bytes for Valid followed by three bytes per color; two colors give 8 + 2 * 3 =
            // 14 bytes.
            var data = new byte[8 + colors.Count * 3];

            // Copies eight bytes of Valid, so its BitConverter form must be at least eight bytes
            // long.
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(settings.Valid), 0, data, 0, 8);

            // Colors are written as red, green and blue triples in list order, with no upper limit
            // on the count.
            for (int i = 0; i < colors.Count; ++i)
            {
                data[8 + 3 * i] = colors[i].Red;
                data[8 + 3 * i + 1] = colors[i].Green;
                data[8 + 3 * i + 2] = colors[i].Blue;
            }

            return new DeviceCommunicationData(GetDeviceInstance(),
                DramPathTokenParser.Instance.CreateToken(DramControllerType.DirectLed, LedType),
                data);
        }
    }
}
