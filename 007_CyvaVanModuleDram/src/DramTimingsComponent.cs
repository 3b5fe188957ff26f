/*
 * Reports the memory frequency and main memory timings as a single device, read through the shared
 * CPU-ID remote SDK. Frequency is queried on every Accept. CAS latency, RAS-to-CAS delay, RAS
 * precharge, tRAS and command rate are cached in fields and fetched again only while the cached
 * latency is not defined. Each value is sent only when the SDK's IsDefined accepts it, and integer
 * timings are widened to float so every value is serialized the same way. Connection-type failures
 * are logged and swallowed, while any other exception propagates.
 */
namespace CyvaVan.Module.Dram
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.Dram;
    using CyvaVan.Common.Shared.Communication;
    using CyvaVan.Common.Shared.DataSerialization;
    using CyvaVan.Common.Shared.DataSerialization.Dram;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Utils;
    using CyvaVan.Module.Common;
    using CyvaVan.Module.Common.CpuIdRemote;

    /// <summary>
    /// Represents dram timings component.
    /// </summary>
    public class DramTimingsComponent : IDeviceComponent
    {
        /// <summary>
        /// Memory timing values.
        /// </summary>
        private float latency = -1f;

        /// <summary>
        /// Memory timing values.
        /// </summary>
        private int rasToCasDelay = -1;

        /// <summary>
        /// Memory timing values.
        /// </summary>
        private int rasPrecharge = -1;

        /// <summary>
        /// Memory timing values.
        /// </summary>
        private int memoryTras = -1;

        /// <summary>
        /// Memory timing values.
        /// </summary>
        private int commandRate = -1;

        /// <summary>
        /// Gets instance of the ODA device that owning component.
        /// </summary>
        public DeviceInstance DeviceInstance => new DeviceInstance(
            "dramtimings",
            "1b1c",
            string.Empty);

        /// <summary>
        /// Accepts sensor visitor.
        /// </summary>
        /// <param name="visitor">Visitor instance.</param>
        /// <returns>Ongoing operation.</returns>
        public Task Accept(ISensorVisitor visitor)
        {
            // With no SDK the visitor is never called and nothing is reported.
            if (CpuIdRemoteProvider.Sdk != null)
            {
                List<DeviceCommunicationData> communicationData = new List<DeviceCommunicationData>();

                try
                {
                    // Frequency is not cached and is read on every call, unlike the timings below.
                    float frequency = CpuIdRemoteProvider.Sdk.GetMemoryClockFrequency();
                    if (CpuIdRemoteProvider.Sdk.IsDefined(frequency))
                    {
                        communicationData.Add(
                            new DeviceCommunicationData(
                                this.DeviceInstance,
                                DramTimingsPathTokenParser.Instance.CreateToken(DramTimingsType.DramFrequency),
                                ByteDataSerializer.ConvertToBytes(frequency)));
                    }

                    // Starting from -1, the five timings are fetched on each call for as long as
                    // IsDefined rejects the cached latency. Once it accepts one, none of the five
                    // is read again, so the other four keep whatever values came with that read,
                    // defined or not.
                    if (!CpuIdRemoteProvider.Sdk.IsDefined(this.latency))
                    {
                        this.latency = CpuIdRemoteProvider.Sdk.GetMemoryCASLatency();
                        this.rasToCasDelay = CpuIdRemoteProvider.Sdk.GetMemoryRAStoCASDelay();
                        this.rasPrecharge = CpuIdRemoteProvider.Sdk.GetMemoryRASPrecharge();
                        this.memoryTras = CpuIdRemoteProvider.Sdk.GetMemoryTRAS();
                        this.commandRate = CpuIdRemoteProvider.Sdk.GetMemoryCommandRate();
                    }

                    // Latency is already a float; the integer timings below are cast to float so
                    // every timing entry serializes as a float.
                    if (CpuIdRemoteProvider.Sdk.IsDefined(this.latency))
                    {
                        communicationData.Add(
                            new DeviceCommunicationData(
                                this.DeviceInstance,
                                DramTimingsPathTokenParser.Instance.CreateToken(DramTimingsType.CasLatency),
                                ByteDataSerializer.ConvertToBytes(this.latency)));
                    }

                    // Each timing is checked separately, so an undefined one is simply left out
                    // while the others are still sent.
                    if (CpuIdRemoteProvider.Sdk.IsDefined(this.rasToCasDelay))
                    {
                        communicationData.Add(
                            new DeviceCommunicationData(
                                this.DeviceInstance,
                                DramTimingsPathTokenParser.Instance.CreateToken(DramTimingsType.RasToCasDelay),
                                ByteDataSerializer.ConvertToBytes((float)this.rasToCasDelay)));
                    }

                    if (CpuIdRemoteProvider.Sdk.IsDefined(this.rasPrecharge))
                    {
                        communicationData.Add(
                            new DeviceCommunicationData(
                                this.DeviceInstance,
                                DramTimingsPathTokenParser.Instance.CreateToken(DramTimingsType.RasPrecharge),
                                ByteDataSerializer.ConvertToBytes((float)this.rasPrecharge)));
                    }

                    // The tRAS value is reported under the CycleTime token.
                    if (CpuIdRemoteProvider.Sdk.IsDefined(this.memoryTras))
                    {
                        communicationData.Add(
                            new DeviceCommunicationData(
                                this.DeviceInstance,
                                DramTimingsPathTokenParser.Instance.CreateToken(DramTimingsType.CycleTime),
                                ByteDataSerializer.ConvertToBytes((float)this.memoryTras)));
                    }

                    if (CpuIdRemoteProvider.Sdk.IsDefined(this.commandRate))
                    {
                        communicationData.Add(
                            new DeviceCommunicationData(
                                this.DeviceInstance,
                                DramTimingsPathTokenParser.Instance.CreateToken(DramTimingsType.CommandRate),
                                ByteDataSerializer.ConvertToBytes((float)this.commandRate)));
                    }

                    // Sent even when empty, for example if the SDK defines neither frequency nor
                    // any timing. An exception before this point means the visitor receives
                    // nothing from this call.
                    visitor.Visit(communicationData.ToArray());
                }
                catch (Exception ex)
                {
                    // Only CommunicationException, InvalidOperationException and TimeoutException
                    // are treated as a lost connection to the remote SDK. They are logged to the
                    // console, and Accept still completes normally.
                    if (ex is CommunicationException || ex is InvalidOperationException || ex is TimeoutException)
                    {
                        Console.WriteLine("DramTimingsComponent: {0}", CpuIdRemoteClient.ConnectionFailedMessage);
                    }
                    else
                    {
                        // Any other exception is rethrown with its original stack trace.
                        throw;
                    }
                }
            }

            // The work is done synchronously, so a completed task is returned on every path that
            // does not throw.
            return CompletedTask.Empty;
        }
    }
}
