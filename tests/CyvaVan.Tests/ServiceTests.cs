using System;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using CyvaVan.DeviceCache;
using CyvaVan.LinkService.Service;
using CyvaVan.Service.Common.Interfaces;
using Newtonsoft.Json.Linq;
using Ninject;
using Xunit;

namespace CyvaVan.Tests
{
    /// <summary>
    /// The service's start chain with its test module, and a LinkServer on the pipe (started once:
    /// the locator is static).
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public ServiceFixture()
        {
            new Startup(new[] { "-test", "-pause", "100" }).ConfigureDependencies();
            Monitor = GlobalLocator.Kernel.Get<IDevicesMonitor>();
            Monitor.Start();
            Server = new LinkServer();
            Server.Start();
        }

        public IDevicesMonitor Monitor { get; }

        public LinkServer Server { get; }

        public void Dispose()
        {
            Server.Stop();
            Monitor.Stop();
        }
    }

    public class ServiceTests : IClassFixture<ServiceFixture>
    {
        private static JObject Call(string method, JToken parameters = null)
        {
            using (var pipe = new NamedPipeClientStream(".", "CLinkPipeService", PipeDirection.InOut))
            {
                pipe.Connect(5000);
                var request = new JObject { ["number"] = 7, ["method"] = method, ["parameters"] = parameters };
                var payload = Encoding.UTF8.GetBytes(request.ToString());
                pipe.Write(BitConverter.GetBytes(payload.Length), 0, 4);
                pipe.Write(payload, 0, payload.Length);
                var reply = Encoding.UTF8.GetString(Read(pipe, BitConverter.ToInt32(Read(pipe, 4), 0)));
                return JObject.Parse(reply);
            }
        }

        private static byte[] Read(PipeStream pipe, int count)
        {
            var buffer = new byte[count];
            for (int offset = 0; offset < count;)
            {
                var read = pipe.Read(buffer, offset, count - offset);
                Assert.True(read > 0, "pipe closed");
                offset += read;
            }

            return buffer;
        }

        private static T WaitFor<T>(Func<T> get, Func<T, bool> done)
        {
            var value = get();
            for (int i = 0; i < 150 && !done(value); i++)
            {
                Thread.Sleep(100);
                value = get();
            }

            Assert.True(done(value));
            return value;
        }

        private static JArray Devices() => (JArray)Call("GetDevices")["result"];

        private static string SensorId() =>
            WaitFor(() => Devices().SelectMany(d => (JArray)Call("GetSensors", d["id"])["result"][(string)d["id"]]).Select(s => (string)s["id"]).FirstOrDefault(), id => id != null);

        [Fact]
        public void StartChainPutsTheTestDeviceIntoTheCache()
        {
            var devices = WaitFor(() => GlobalLocator.DeviceCache.GetDevices(), d => d.Count > 0);
            Assert.NotEmpty(devices.SelectMany(d => d.Sensors.Values));
        }

        [Fact]
        public void GetDevicesAndGetSensorsListTheCache()
        {
            var device = WaitFor(Devices, d => d.Count > 0).First();
            var reply = Call("GetSensors", new JArray((string)device["id"]));
            Assert.Equal(7, (int)reply["number"]);
            Assert.NotEmpty((JArray)reply["result"][(string)device["id"]]);
        }

        [Fact]
        public void GetSensorValuesAndLastValuesReadTheSensor()
        {
            var id = SensorId();
            Assert.NotNull(Call("GetSensorValues", id)["result"][id]);
            WaitFor(() => (JArray)Call("GetLastSensorValues", id)["result"][id], values => values.Count > 1);
        }

        [Fact]
        public void UnknownIdsMethodsAndParametersGetTheirErrors()
        {
            Assert.Equal("unknown-device-id", (string)Call("GetSensors", "nodevice")["error"]["code"]);
            Assert.Equal("unknown-sensor-id", (string)Call("GetSensorValues", "nosensor")["error"]["code"]);
            Assert.Equal("unknown-method", (string)Call("NoSuchMethod")["error"]["code"]);
            Assert.Equal("parse-parameters", (string)Call("GetSensors", new JObject())["error"]["code"]);
        }
    }
}
