/*
 * Connects the pipe server to the global device cache. Start creates the pipe server, subscribes
 * OnMessage to its messages and turns four cache events into requests broadcast to clients, then
 * starts listening. Stop disposes the subscriptions before stopping the pipe. Each message is
 * parsed by Process as a JSON envelope, routed by Dispatch on its method name, and the resulting
 * response object is serialized and sent back on the same connection. Lookup helpers throw
 * RequestErrorException or ParseParametersException, and Process turns these into error responses
 * that carry the request number.
 */
namespace CyvaVan.LinkService.Service
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using CyvaVan.Common.Connection;
    using CyvaVan.Common.Shared.Extensions;
    using CyvaVan.Common.Shared.Logger;
    using CyvaVan.DeviceCache;
    using CyvaVan.DeviceCache.Items.Devices;
    using CyvaVan.DeviceCache.Items.Devices.Interfaces;
    using CyvaVan.DeviceCache.Items.Firmware;
    using CyvaVan.DeviceCache.Items.Sensors;
    using CyvaVan.DeviceCache.Items.Settings;
    using CyvaVan.DeviceCache.Items.Settings.DebugLogging;
    using CyvaVan.DeviceCache.Items.Settings.DirectLight;
    using CyvaVan.DeviceCache.Items.Settings.HddMonitoring;
    using CyvaVan.DeviceCache.Items.Settings.Led;
    using CyvaVan.DeviceCache.Items.Settings.Notification;
    using CyvaVan.DeviceCache.Items.TimestampSync;
    using CyvaVan.DeviceCache.Items.TriggerAction;
    using CyvaVan.DeviceCache.Services;
    using CyvaVan.DeviceCache.Utils;
    using CyvaVan.LinkService.Exceptions;
    using CyvaVan.LinkService.Extensions;
    using CyvaVan.LinkService.Request;
    using CyvaVan.LinkService.Responses;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Serves the device cache to clients of the pipe: one reply per request, and the cache's
    /// events broadcast to every connected client.
    /// </summary>
    public class LinkServer
    {
        /// <summary>
        /// Logs exceptions that escape Process, and is handed to the connection logger.
        /// </summary>
        private readonly ILog logger;

        /// <summary>
        /// Holds every subscription Start makes, so Stop can dispose them all at once.
        /// </summary>
        private readonly List<IDisposable> subscriptions = new List<IDisposable>();

        /// <summary>
        /// Null until Start runs.
        /// </summary>
        private PipeServer pipeServer;

        public LinkServer()
        {
            this.logger = this.CreateLogger();
        }

        /// <summary>
        /// Devices with work that must not be cut off (such as a firmware update) raise the
        /// cache's long-running task count.
        /// </summary>
        public bool HasLongRunningTasks => this.DeviceCache.LongRunningTaskCount > 0;

        /// <summary>
        /// Read on each use, so it follows whatever GlobalLocator holds at that moment.
        /// </summary>
        private GlobalDeviceCache DeviceCache => GlobalLocator.DeviceCache;

        public void Start()
        {
            // The connection logger is built from this logger and the service-interaction debug
            // logging settings.
            this.pipeServer = new PipeServer(new ConnectionLogger(this.logger, GlobalLocator.DebugLoggingServiceInteractionSettings));
            // The message handler and the cache events are wired up before the pipe starts, so no
            // client can connect before a handler is in place.
            this.subscriptions.Add(this.pipeServer.OnMessage.Subscribe(this.OnMessage));
            // Each cache event is wrapped in a request whose method is the event's name, then
            // broadcast through the pipe server.
            this.subscriptions.Add(this.DeviceCache.NotificationTriggered.Subscribe(n => this.pipeServer.Broadcast(new NotificationTriggeredRequest("NotificationTriggered", n))));
            this.subscriptions.Add(this.DeviceCache.AutodetectCompleted.Subscribe(a => this.pipeServer.Broadcast(new AutodetectResultRequest("AutodetectCompleted", a))));
            this.subscriptions.Add(this.DeviceCache.SwitchToHardwareCompleted.Subscribe(id => this.pipeServer.Broadcast(new StringRequest("SwitchToHardwareCompleted", id))));
            this.subscriptions.Add(this.DeviceCache.FirmwareUpdateProgressChanged.Subscribe(p => this.pipeServer.Broadcast(new FirmwareUpdateProgressRequest("FirmwareUpdateProgressChanged", p))));
            this.pipeServer.Start();
        }

        public void Stop()
        {
            // Subscriptions are disposed first, so cache events raised during shutdown are no
            // longer broadcast to a stopping pipe.
            this.subscriptions.ForEach(s => s.Dispose());
            this.subscriptions.Clear();
            // Null-conditional because Stop may run without an earlier Start.
            this.pipeServer?.Stop();
        }

        /// <summary>
        /// Runs for each message the pipe server delivers and answers only on the connection the
        /// message came from.
        /// </summary>
        private void OnMessage(Message message)
        {
            string reply;
            try
            {
                // Process turns the known failures into error responses, so only other exceptions,
                // or a failure to serialize, reach the catch below.
                reply = JsonConvert.SerializeObject(this.Process(message.Data));
            }
            catch (Exception ex)
            {
                // No reply is sent in this case, so the client gets no answer for this request
                // number.
                this.logger.Error(ex);
                return;
            }

            // The client may have disconnected while the request ran; in that case the reply is
            // dropped.
            if (message.Connection.IsConnected)
            {
                message.Connection.Send(reply);
            }
        }

        /// <summary>
        /// Reads the envelope {number, method, parameters}; the method is a <see cref="MethodType"/> name.
        /// </summary>
        private object Process(string data)
        {
            // Declared outside the try so error responses can echo the number once it has been
            // read; it stays 0 if parsing failed before that point.
            int number = 0;
            try
            {
                // Malformed text throws JsonReaderException, a JsonException, which the filtered
                // catch below answers as a parse error.
                var request = JObject.Parse(data);
                number = request.ReadValue<int>("number");
                var method = request.ReadValue<string>("method");
                // Enum.IsDefined with a string matches exact, case-sensitive names, so
                // "getdevices" or "1" is unknown and gets UnknownResponse instead of an exception.
                if (method == null || !Enum.IsDefined(typeof(MethodType), method))
                {
                    return new UnknownResponse(number);
                }

                // Parse cannot fail here, because IsDefined has already matched the exact name.
                return this.Dispatch(number, (MethodType)Enum.Parse(typeof(MethodType), method), request);
            }
            catch (ParseParametersException ex)
            {
                return new ParseParametersErrorResponse(number, ex.Message);
            }
            catch (RequestErrorException ex)
            {
                // The error carries the code and, as text, the id the lookup failed on.
                return new ObjectResponse(number, new ResponseError { Code = ex.Code, Text = ex.Message });
            }
            catch (Exception ex) when (ex is JsonException || ex is FormatException || ex is InvalidCastException)
            {
                // Catches wrong JSON shapes found during ToObject or value conversion; the when
                // filter leaves every other type to the following catches.
                return new ParseParametersErrorResponse(number, ex.Message);
            }
            catch (ArgumentException ex)
            {
                // Parameters that were read but that the settings refuse, or that the device refuses.
                return new ParametersErrorResponse(number, ex.Message);
            }
        }

        /// <summary>
        /// Each case either returns a response with a result or ends in break, which yields an
        /// empty success response; any failure leaves through an exception for Process to map.
        /// </summary>
        private object Dispatch(int number, MethodType method, JObject request)
        {
            // Null when the request has no parameters; ReadObject and ReadIds turn that into a
            // parse error.
            var parameters = request["parameters"];
            var cache = this.DeviceCache;
            switch (method)
            {
                case MethodType.GetDevices:
                    // Takes no parameters; any that are given are ignored.
                    return new GetDeviceResponse(number) { Result = cache.GetDevices() };

                case MethodType.GetSensors:
                    // Parameters are one device id or an array of them; each must name a known
                    // device, and the result maps each id to that device's sensors.
                    return this.ForEachId(number, parameters, ErrorCode.UnknownDeviceId, id => cache.GetDevice(id) != null, cache.GetSensors, r => new GetSensorsResponse(number) { Result = r });

                case MethodType.GetSensorValues:
                    // These ids are sensor ids, checked with IsKnownSensor.
                    return this.ForEachId(number, parameters, ErrorCode.UnknownSensorId, this.IsKnownSensor, cache.GetSensorValue, r => new GetSensorValuesResponse(number) { Result = r });

                case MethodType.GetLastSensorValues:
                    return this.ForEachId(number, parameters, ErrorCode.UnknownSensorId, this.IsKnownSensor, cache.GetLastSensorValue, r => new GetLastSensorValuesResponse(number) { Result = r });

                case MethodType.SetSensorSettings:
                    // The settings type comes from the sensor's device by sensor type; a null type
                    // becomes IncorrectDevice.
                    cache.SetSensorSettings(this.ReadSensorSettings(parameters, (d, s) => d.GetSensorSettingType(s.SensorType)));
                    break;

                case MethodType.SetSensorDefaultSettings:
                    cache.SetDefaultSensorSettings(this.ReadSensorSettings(parameters, (d, s) => d.GetSensorSettingType(s.SensorType)));
                    break;

                case MethodType.SetNotifications:
                    // Notifications use one fixed settings type for every sensor, whatever its
                    // device.
                    cache.SetNotifications(this.ReadSensorSettings(parameters, (d, s) => typeof(NotificationSettings)));
                    break;

                case MethodType.SetDirectLight:
                    // Each property name is a sensor id, and its value is read as the direct-light
                    // type of that sensor's device. ToList runs every lookup and conversion before
                    // SetDirectLight, so one bad entry fails the request with nothing applied.
                    cache.SetDirectLight(ReadObject(parameters).Properties()
                        .Select(p => new SensorDirectLightPair(this.GetSensor(p.Name), (BaseDirectLight)p.Value.ToObject(this.Supported<IDirectLightSupported>(cache.GetDeviceForSensor(p.Name)).DirectLightType)))
                        .ToList());
                    break;

                case MethodType.SetDeviceSettings:
                    // Each device is set as its property is read, so an invalid entry later in the
                    // object fails the request after earlier devices were already changed.
                    foreach (var p in ReadObject(parameters).Properties())
                    {
                        var device = this.GetDevice(p.Name);
                        // The device names its own settings type; null means it takes none, and
                        // the request is answered with IncorrectDevice.
                        cache.SetDeviceSettings(device, Verified((BaseSettings)p.Value.ToObject(device.GetDeviceSettingType() ?? throw new RequestErrorException(ErrorCode.IncorrectDevice, p.Name))));
                    }

                    break;

                case MethodType.SetBrightness:
                    // Both the current and the default sensor settings are built from the whole
                    // request, not only its parameters.
                    cache.SetSensorSettings(BrightnessSettingsFactory.ToSensorSetting(cache, request));
                    cache.SetDefaultSensorSettings(BrightnessSettingsFactory.ToSensorDefaultSetting(cache, request));
                    break;

                case MethodType.SaveToDevice:
                    // Ids are checked and saved one at a time, so the request fails at the first
                    // device that lacks support or cannot save, after any earlier ones were
                    // already saved.
                    foreach (var id in ReadIds(parameters))
                    {
                        var device = this.Supported<ISaveToDeviceSupported>(this.GetDevice(id));
                        if (!device.CanSaveToDevice())
                        {
                            throw new RequestErrorException(ErrorCode.IncorrectDevice, id);
                        }

                        device.SaveSettingsToDevice();
                    }

                    break;

                case MethodType.Autodetect:
                    // Works like SaveToDevice: each device must support autodetect and report that
                    // it can run it now.
                    foreach (var id in ReadIds(parameters))
                    {
                        var device = this.Supported<IAutodetectSupported>(this.GetDevice(id));
                        if (!device.CanAutodetect())
                        {
                            throw new RequestErrorException(ErrorCode.IncorrectDevice, id);
                        }

                        device.Autodetect();
                    }

                    break;

                case MethodType.DevicesSwitchHardwareLight:
                    foreach (var id in ReadIds(parameters))
                    {
                        // GetDevice fails with UnknownDeviceId before the cache is called, and the
                        // cache is given the device's own Id.
                        cache.SwitchHardwareLight(this.GetDevice(id).Id);
                    }

                    break;

                case MethodType.FirmwareUpdate:
                {
                    var settings = Read<FirmwareUpdateSettings>(parameters);
                    // The device must support firmware update. Progress is not part of this reply;
                    // whatever the cache reports goes out as the FirmwareUpdateProgressChanged
                    // broadcast.
                    cache.FirmwareUpdate((BaseDevice)this.Supported<IFirmwareUpdateSupported>(this.GetDevice(settings.DeviceId)), settings.Path);
                    break;
                }

                case MethodType.SensorTimestampSync:
                {
                    var sync = Read<TimestampSyncRequest>(parameters);
                    // The device is found from the sensor id and must support timestamp sync; the
                    // timestamp is cast to long before it is passed on.
                    this.Supported<ITimestampSyncSupported>(this.GetDeviceForSensor(sync.SensorId)).TimestampSync((long)sync.Timestamp);
                    break;
                }

                case MethodType.TriggerAction:
                {
                    var action = Read<TriggerActionRequest>(parameters);
                    this.Supported<ITriggerActionSupported>(this.GetDeviceForSensor(action.SensorId)).TriggerAction(action.X, action.Y, action.WaveIndex);
                    break;
                }

                case MethodType.TriggerVisualizer:
                {
                    var visualizer = ReadObject(parameters);
                    // Reads sensor-id and column-height directly from the parameter object instead
                    // of through a request type.
                    this.Supported<ITriggerActionSupported>(this.GetDeviceForSensor(visualizer.ReadValue<string>("sensor-id"))).TriggerVisualizer(visualizer.ReadValue<int>("column-height"));
                    break;
                }

                case MethodType.SetVirtualSensor:
                {
                    var settings = Read<VirtualSensorSettings>(parameters);
                    // The virtual device's id is generated from its class instance, not taken from
                    // the request, and the device found must be a CueVirtualDevice.
                    var virtualDevice = this.Supported<CueVirtualDevice>(this.GetDevice(IdGererator.GenerateDeviceId(CueVirtualDevice.GetClassInstance())));
                    ((BaseSensorValue<float>)virtualDevice.CreateSensor(settings.SensorId)).SetCurrentValue(settings.Value);
                    break;
                }

                case MethodType.LimitedSoftwareMode:
                {
                    var settings = Read<LimitedSoftwareModeSettings>(parameters);
                    this.Supported<ILimitedSoftwareModeSupported>(this.GetDevice(settings.DeviceId)).LimitedSoftwareMode = settings.Enabled;
                    break;
                }

                case MethodType.DisableHddMonitoring:
                    // The settings read from parameters must pass Verify, or the ArgumentException
                    // becomes a parameters error in Process.
                    cache.SetDisableHddMonitoring(Verified(Read<HddMonitoringSettings>(parameters)));
                    break;

                case MethodType.DebugLoggingSetup:
                    cache.SetDebugLoggingSettings(Verified(Read<IntegrationDebugLoggingSettings>(parameters)));
                    break;

                case MethodType.DebugLoggingServiceInteraction:
                    cache.SetDebugLoggingServiceInteractionSettings(Verified(Read<DebugLoggingServiceInteractionSettings>(parameters)));
                    break;

                case MethodType.CoolingLoggingSetup:
                    cache.SetCoolingLoggingSettings(Verified(Read<IntegrationCoolingLoggingSettings>(parameters)));
                    break;

                case MethodType.DebugLoggingRemove:
                    // Takes no parameters.
                    cache.DebugLoggingRemove();
                    break;

                case MethodType.SuppressNotification:
                    cache.SuppressNotification();
                    break;

                default:
                    // Reached by any MethodType name without a case here, since IsDefined accepts
                    // every name of the enum.
                    return new UnknownResponse(number);
            }

            // The empty success response for every case that ends in break.
            return new ObjectResponse(number);
        }

        /// <summary>
        /// Reads an object of sensor id -> settings, each of the type the sensor's device names.
        /// </summary>
        private List<SensorSettingPair> ReadSensorSettings(JToken parameters, Func<BaseDevice, BaseSensor, Type> settingsType)
        {
            var pairs = new List<SensorSettingPair>();
            foreach (var p in ReadObject(parameters).Properties())
            {
                var sensor = this.GetSensor(p.Name);
                // The sensor is looked up first, so an unknown sensor id gives UnknownSensorId
                // before the device is asked for its settings type.
                var type = settingsType(this.GetDeviceForSensor(p.Name), sensor) ?? throw new RequestErrorException(ErrorCode.IncorrectDevice, p.Name);
                // Every entry must pass Verify before the list is returned, so one failing entry
                // fails the whole request and none of the settings reach the cache.
                pairs.Add(new SensorSettingPair(sensor, Verified((BaseSettings)p.Value.ToObject(type))));
            }

            return pairs;
        }

        private BaseDevice GetDevice(string deviceId)
        {
            // A null id is looked up as the empty string, and the error still carries the null id.
            return this.DeviceCache.GetDevice(deviceId ?? string.Empty) ?? throw new RequestErrorException(ErrorCode.UnknownDeviceId, deviceId);
        }

        private BaseDevice GetDeviceForSensor(string sensorId)
        {
            return this.DeviceCache.GetDeviceForSensor(sensorId ?? string.Empty) ?? throw new RequestErrorException(ErrorCode.UnknownSensorId, sensorId);
        }

        private BaseSensor GetSensor(string sensorId)
        {
            return this.DeviceCache.GetSensor(sensorId) ?? throw new RequestErrorException(ErrorCode.UnknownSensorId, sensorId);
        }

        /// <summary>
        /// The device as the interface a request needs; a device without it is the wrong kind.
        /// </summary>
        private T Supported<T>(BaseDevice device) where T : class
        {
            // A null device also ends here, giving IncorrectDevice with a null id.
            return device as T ?? throw new RequestErrorException(ErrorCode.IncorrectDevice, device?.Id);
        }

        private static T Read<T>(JToken parameters)
        {
            // Only an object is accepted; ToObject then maps its properties onto T, and values
            // that don't fit T throw from ToObject.
            return ReadObject(parameters).ToObject<T>();
        }

        private static JObject ReadObject(JToken parameters)
        {
            // The error text includes the raw JSON, for example "Expected an object, got: [1,2]",
            // or "nothing" when there are no parameters.
            return parameters as JObject ?? throw new ParseParametersException("Expected an object, got: " + (parameters?.ToString(Formatting.None) ?? "nothing"));
        }

        private static T Verified<T>(T settings) where T : BaseSettings
        {
            // A null settings object, such as one from a JSON null value, fails the same way as
            // one whose Verify returns false.
            if (settings == null || !settings.Verify())
            {
                throw new ArgumentException("Settings failed verification: " + JsonConvert.SerializeObject(settings));
            }

            return settings;
        }

        /// <summary>
        /// Checks the sensor alone, with no device lookup.
        /// </summary>
        private bool IsKnownSensor(string sensorId) => this.DeviceCache.GetSensor(sensorId) != null;

        /// <summary>
        /// Answers each id of the parameters (one id, or an array of ids) with its result; an
        /// unknown id makes the reply an error of the given code.
        /// </summary>
        private object ForEachId<T>(int number, JToken parameters, ErrorCode unknownCode, Func<string, bool> isKnown, Func<string, T> get, Func<Dictionary<string, T>, object> response)
        {
            var result = new Dictionary<string, T>();
            foreach (var id in ReadIds(parameters))
            {
                // The first unknown id stops the loop, and the reply is then only the error, with
                // no partial results.
                if (!isKnown(id))
                {
                    return new ObjectResponse(number, new ResponseError { Code = unknownCode, Text = id });
                }

                // Assigned through the indexer, so a repeated id keeps one entry: ["a","a"] yields
                // one key.
                result[id] = get(id);
            }

            return response(result);
        }

        private static List<string> ReadIds(JToken parameters)
        {
            // Null parameters have no Type and fall through to the error case.
            switch (parameters?.Type)
            {
                case JTokenType.String:
                    return new List<string> { parameters.Value<string>() };
                // An array with any non-string element, such as ["a", 1], is rejected as a whole;
                // an empty array passes and yields no ids.
                case JTokenType.Array when parameters.All(p => p.Type == JTokenType.String):
                    return parameters.Values<string>().ToList();
                default:
                    throw new ParseParametersException("Expected an id or an array of ids, got: " + (parameters?.ToString(Formatting.None) ?? "nothing"));
            }
        }

        /// <summary>
        /// A request naming something that is not there, or a device of the wrong kind.
        /// </summary>
        private class RequestErrorException : Exception
        {
            /// <summary>
            /// The id becomes the exception message, which Process sends as the error text.
            /// </summary>
            public RequestErrorException(ErrorCode code, string id)
                : base(id)
            {
                this.Code = code;
            }

            public ErrorCode Code { get; }
        }
    }
}
