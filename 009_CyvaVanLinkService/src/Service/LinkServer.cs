namespace CyvaVan.LinkService.Service
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using CyvaVan.Common.Connection;
    using CyvaVan.Common.Shared.Extensions;
    using CyvaVan.Common.Shared.Logger;
    using CyvaVan.DeviceCache;
    using CyvaVan.DeviceCache.Services;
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
        private readonly ILog logger;

        private readonly List<IDisposable> subscriptions = new List<IDisposable>();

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

        private GlobalDeviceCache DeviceCache => GlobalLocator.DeviceCache;

        public void Start()
        {
            this.pipeServer = new PipeServer(new ConnectionLogger(this.logger, GlobalLocator.DebugLoggingServiceInteractionSettings));
            this.subscriptions.Add(this.pipeServer.OnMessage.Subscribe(this.OnMessage));
            this.subscriptions.Add(this.DeviceCache.NotificationTriggered.Subscribe(n => this.pipeServer.Broadcast(new NotificationTriggeredRequest("NotificationTriggered", n))));
            this.subscriptions.Add(this.DeviceCache.AutodetectCompleted.Subscribe(a => this.pipeServer.Broadcast(new AutodetectResultRequest("AutodetectCompleted", a))));
            this.subscriptions.Add(this.DeviceCache.SwitchToHardwareCompleted.Subscribe(id => this.pipeServer.Broadcast(new StringRequest("SwitchToHardwareCompleted", id))));
            this.subscriptions.Add(this.DeviceCache.FirmwareUpdateProgressChanged.Subscribe(p => this.pipeServer.Broadcast(new FirmwareUpdateProgressRequest("FirmwareUpdateProgressChanged", p))));
            this.pipeServer.Start();
        }

        public void Stop()
        {
            this.subscriptions.ForEach(s => s.Dispose());
            this.subscriptions.Clear();
            this.pipeServer?.Stop();
        }

        private void OnMessage(Message message)
        {
            string reply;
            try
            {
                reply = JsonConvert.SerializeObject(this.Process(message.Data));
            }
            catch (Exception ex)
            {
                this.logger.Error(ex);
                return;
            }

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
            int number = 0;
            try
            {
                var request = JObject.Parse(data);
                number = request.ReadValue<int>("number");
                var method = request.ReadValue<string>("method");
                if (method == null || !Enum.IsDefined(typeof(MethodType), method))
                {
                    return new UnknownResponse(number);
                }

                return this.Dispatch(number, (MethodType)Enum.Parse(typeof(MethodType), method), request["parameters"]);
            }
            catch (ParseParametersException ex)
            {
                return new ParseParametersErrorResponse(number, ex.Message);
            }
            catch (JsonException ex)
            {
                return new ParseParametersErrorResponse(number, ex.Message);
            }
        }

        private object Dispatch(int number, MethodType method, JToken parameters)
        {
            switch (method)
            {
                case MethodType.GetDevices:
                    return new GetDeviceResponse(number) { Result = this.DeviceCache.GetDevices() };

                case MethodType.GetSensors:
                    return this.ForEachId(number, parameters, ErrorCode.UnknownDeviceId, id => this.DeviceCache.GetDevice(id) != null, this.DeviceCache.GetSensors, r => new GetSensorsResponse(number) { Result = r });

                case MethodType.GetSensorValues:
                    return this.ForEachId(number, parameters, ErrorCode.UnknownSensorId, this.IsKnownSensor, this.DeviceCache.GetSensorValue, r => new GetSensorValuesResponse(number) { Result = r });

                case MethodType.GetLastSensorValues:
                    return this.ForEachId(number, parameters, ErrorCode.UnknownSensorId, this.IsKnownSensor, this.DeviceCache.GetLastSensorValue, r => new GetLastSensorValuesResponse(number) { Result = r });

                default:
                    return new UnknownResponse(number);
            }
        }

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
                if (!isKnown(id))
                {
                    return new ObjectResponse(number, new ResponseError { Code = unknownCode, Text = id });
                }

                result[id] = get(id);
            }

            return response(result);
        }

        private static List<string> ReadIds(JToken parameters)
        {
            switch (parameters?.Type)
            {
                case JTokenType.String:
                    return new List<string> { parameters.Value<string>() };
                case JTokenType.Array when parameters.All(p => p.Type == JTokenType.String):
                    return parameters.Values<string>().ToList();
                default:
                    throw new ParseParametersException("Expected an id or an array of ids, got: " + (parameters?.ToString(Formatting.None) ?? "nothing"));
            }
        }
    }
}
