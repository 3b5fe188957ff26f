/*
 * Tests the display adapter helper in two ways: directly over its named pipe, sending text
 * commands and reading JSON arrays back, and through the external component that starts it and
 * passes its data to a visitor. Temperature picks the single temperature entry from a set of
 * readings. CommandLine reads a process's command line from /proc, so leftover helper copies can
 * be found by file name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using CyvaVan.Common.Connection;
using CyvaVan.Common.DevicesDefinitions.CpuId;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.CpuId;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Module.DisplayAdapter;
using Newtonsoft.Json;
using Xunit;

namespace CyvaVan.Tests
{
    public class DisplayAdapterTests
    {
        private static float Temperature(IEnumerable<DeviceCommunicationData> data)
        {
            // Single throws unless exactly one entry has the Temperature sensor type.
            var temperature = data.Single(d => CpuIdDevicePathTokenParser.Instance.GetEnumValue<CpuIdDeviceSensorType>(d.DevicePathToken) == CpuIdDeviceSensorType.Temperature);
            return ByteDataDeserializer.ConvertFloatFromBytes(temperature.Data);
        }

        private static string CommandLine(Process process)
        {
            try
            {
                // The file holds the arguments separated by NUL characters; callers only test it
                // with Contains.
                return System.IO.File.ReadAllText($"/proc/{process.Id}/cmdline");
            }
            catch (Exception)
            {
                // A process can end or be unreadable while the list is walked; an empty string
                // matches no file name, so such a process is skipped.
                return string.Empty;
            }
        }

        [Fact]
        public void HelperAnswersGetDataOnItsPipeAndStopsOnRelease()
        {
            // A copy left running by an earlier test would take the pipe: under Mono the helper's single-copy mutex is the process's own.
            foreach (var running in Process.GetProcesses().Where(p => CommandLine(p).Contains(DisplayAdapterExternalComponent.ProcessFileName)))
            {
                try
                {
                    running.Kill();
                    // Waits for the old copy to exit so the pipe is free before the new helper
                    // starts.
                    running.WaitForExit();
                }
                catch (InvalidOperationException)
                {
                    // It ended meanwhile.
                }
            }

            // The README's start command, run from the build output.
            var helper = Process.Start(new ProcessStartInfo("mono", DisplayAdapterExternalComponent.ProcessFileName) { UseShellExecute = false, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory });
            using (var pipe = new NamedPipeClientStream(".", DisplayAdapterExternalComponent.PipeName, PipeDirection.InOut))
            {
                // Throws if the helper has not opened its pipe within 10 seconds.
                pipe.Connect(10000);
                var connection = new Connection(pipe, null);
                DeviceCommunicationData[] data;
                do
                {
                    // Before its first poll the helper answers with no data.
                    Thread.Sleep(200);
                    connection.Send("get-data");
                    // The reply is a JSON array of readings. An empty array repeats the request
                    // after another 200 ms.
                    data = JsonConvert.DeserializeObject<DeviceCommunicationData[]>(connection.Receive());
                }
                while (data.Length == 0);

                Assert.InRange(Temperature(data), 30, 85);
                connection.Send("release");
                // "release" must make the helper exit with code 0 within 10 seconds.
                Assert.True(helper.WaitForExit(10000));
                Assert.Equal(0, helper.ExitCode);
            }
        }

        [Fact]
        public void ExternalComponentStartsTheHelperAndHandsItsDataToTheVisitor()
        {
            // Reuses the plain list visitor; entries from every pass pile up in it.
            var visitor = new HidDevicesTests.CollectingVisitor();
            using (var component = new DisplayAdapterExternalComponent())
            {
                // At most 50 passes, 200 ms apart (about 10 seconds), until any reading has
                // arrived.
                for (var pass = 0; pass < 50 && visitor.Data.Count == 0; pass++)
                {
                    component.Accept(visitor).Wait();
                    Thread.Sleep(200);
                }
            }

            // The component is disposed before these checks; they use only what the visitor
            // collected. The first entry must be the device name string.
            Assert.Equal("AMD Radeon (stand-in)", ByteDataDeserializer.ConvertStringFromBytes(visitor.Data.First().Data));
            Assert.InRange(Temperature(visitor.Data), 30, 85);
        }
    }
}
