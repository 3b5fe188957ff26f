/*
 * Fans every device operation out to eleven per-family device components, all built in the
 * constructor from the same communicator and initial-settings monitor. Most methods call the same
 * member on each child in a fixed order and then return an already-completed task. InternalAccept
 * is the only method that runs the children side by side. Each child is wrapped into a task that
 * yields a list of exceptions, and the private Accept helper gathers those lists into one shared
 * builder that throws once all children finish. The constructor and RegisterGroups write static
 * holders, so their values are shared by every instance in the process.
 */
namespace CyvaVan.Module.ProDevices
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using CyvaVan.Common;
    using CyvaVan.Common.Shared.Communication;
    using CyvaVan.Common.Shared.DataSerialization.ProDevices;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.CachedSettings;
    using CyvaVan.Common.Shared.Utils;
    using CyvaVan.Module.Common;
    using Barbuda;
    using Antigua;
    using Jotun;
    using Revenant;
    using SpecOmega;
    using Kauai;
    using Surtur;
    using Snark;
    using Crystal;
    using Borealis;
    using Lightsabers;

    public class ProDevicesComponent :
        BaseControlledComponent,
        IProDevicesComponent
    {
        /// <summary>
        /// The base class gets the shared ProDevicePathTokenParser instance. The eleven child
        /// fields are readonly, so the set of device families is fixed for the object's lifetime.
        /// </summary>
        public ProDevicesComponent(IProDeviceCommunicationProvider communicator, IInitialDevicesSettingsMonitor initialDeviceMonitor)
            : base(ProDevicePathTokenParser.Instance)
        {
            // This is a static assignment, so building a second ProDevicesComponent replaces the
            // communicator used by the autodetect notification service for everyone.
            AutodetectCompletedNotificationService.Communicator = communicator;
            this.barbudaComponent = new BarbudaDeviceComponent(communicator, initialDeviceMonitor);
            this.antiguaComponent = new AntiguaDeviceComponent(communicator, initialDeviceMonitor);
            this.jotunComponent = new JotunDeviceComponent(communicator, initialDeviceMonitor);
            this.revenantComponent = new RevenantDeviceComponent(communicator, initialDeviceMonitor);
            this.specOmegaComponent = new SpecOmegaDeviceComponent(communicator, initialDeviceMonitor);
            this.kauaiComponent = new KauaiDeviceComponent(communicator, initialDeviceMonitor);
            this.surturComponent = new SurturDeviceComponent(communicator, initialDeviceMonitor);
            this.snarkComponent = new SnarkDeviceComponent(communicator, initialDeviceMonitor);
            this.crystalComponent = new CrystalDeviceComponent(communicator, initialDeviceMonitor);
            this.borealisDeviceComponent = new BorealisDeviceComponent(communicator, initialDeviceMonitor);
            this.lightsabersComponent = new LightsabersDeviceComponent(communicator, initialDeviceMonitor);
        }

        /// <summary>
        /// Only five families get this call: Barbuda, Jotun, Revenant, Surtur and Crystal. The
        /// others are skipped here. Because the method is async, an exception from one child is
        /// stored in the returned task rather than thrown directly, and the remaining children in
        /// the list are not called.
        /// </summary>
        public async Task SetAllFans100Percents()
        {
            this.barbudaComponent.SetAllFans100Percents();
            this.jotunComponent.SetAllFans100Percents();
            this.revenantComponent.SetAllFans100Percents();
            this.surturComponent.SetAllFans100Percents();
            this.crystalComponent.SetAllFans100Percents();
            // Awaiting the already-completed task only gives the async method an await. It does
            // not wait on anything the children started.
            await CompletedTask.Empty;
        }

        public async Task RestoreControlFansFromAlert()
        {
            await CompletedTask.Empty;
        }

        /// <summary>
        /// All eleven families receive the same settings object and color, in field order.
        /// </summary>
        public async Task SetAllLeds(IReadableSettings settings, RgbColor color)
        {
            this.barbudaComponent.SetAllLeds(settings, color);
            this.antiguaComponent.SetAllLeds(settings, color);
            this.jotunComponent.SetAllLeds(settings, color);
            this.revenantComponent.SetAllLeds(settings, color);
            this.specOmegaComponent.SetAllLeds(settings, color);
            this.kauaiComponent.SetAllLeds(settings, color);
            this.surturComponent.SetAllLeds(settings, color);
            this.snarkComponent.SetAllLeds(settings, color);
            this.crystalComponent.SetAllLeds(settings, color);
            this.borealisDeviceComponent.SetAllLeds(settings, color);
            this.lightsabersComponent.SetAllLeds(settings, color);
            await CompletedTask.Empty;
        }

        /// <summary>
        /// This replaces the process-wide groups service held by the static provider. Every
        /// component that reads GroupsServiceProvider.Instance sees the last value registered.
        /// </summary>
        public void RegisterGroups(IGroupsService groups)
        {
            GroupsServiceProvider.Instance.GroupsService = groups;
        }

        /// <summary>
        /// All eleven children get the same data and the same progress visitor, so progress reports
        /// from different families arrive at one visitor. The order differs slightly from the other
        /// fan-outs: Snark is called before Surtur. A throwing child stops the rest and faults the
        /// returned task.
        /// </summary>
        public async Task UpdateFirmware(
            DeviceCommunicationData data,
            ISensorVisitor progressDataVisitor)
        {
            this.barbudaComponent.UpdateFirmware(data, progressDataVisitor);
            this.antiguaComponent.UpdateFirmware(data, progressDataVisitor);
            this.jotunComponent.UpdateFirmware(data, progressDataVisitor);
            this.revenantComponent.UpdateFirmware(data, progressDataVisitor);
            this.specOmegaComponent.UpdateFirmware(data, progressDataVisitor);
            this.kauaiComponent.UpdateFirmware(data, progressDataVisitor);
            this.snarkComponent.UpdateFirmware(data, progressDataVisitor);
            this.surturComponent.UpdateFirmware(data, progressDataVisitor);
            this.crystalComponent.UpdateFirmware(data, progressDataVisitor);
            this.borealisDeviceComponent.UpdateFirmware(data, progressDataVisitor);
            this.lightsabersComponent.UpdateFirmware(data, progressDataVisitor);
            await CompletedTask.Empty;
        }

        /// <summary>
        /// Unlike the other fan-outs this method is synchronous. An exception from a child reaches
        /// the caller directly and leaves later families without a preset.
        /// </summary>
        public void SetDevicePreset()
        {
            this.barbudaComponent.SetDevicePreset();
            this.antiguaComponent.SetDevicePreset();
            this.jotunComponent.SetDevicePreset();
            this.revenantComponent.SetDevicePreset();
            this.specOmegaComponent.SetDevicePreset();
            this.kauaiComponent.SetDevicePreset();
            this.surturComponent.SetDevicePreset();
            this.snarkComponent.SetDevicePreset();
            this.crystalComponent.SetDevicePreset();
            this.borealisDeviceComponent.SetDevicePreset();
            this.lightsabersComponent.SetDevicePreset();
        }

        /// <summary>
        /// Every child task is created before anything is awaited, so the eleven accept operations
        /// can overlap. For example, if Jotun returns two exceptions and Kauai one, the builder
        /// ends up with three, and ThrowIfExists raises them together only after all eleven tasks
        /// have finished. If a wrapped task faults instead of returning a list, Task.WhenAll
        /// rethrows that fault and ThrowIfExists is never reached.
        /// </summary>
        protected override async Task InternalAccept(ISensorVisitor visitor)
        {
            AggregateExceptionBuilder builder = new AggregateExceptionBuilder();
            Task[] tasks = new Task[]
                {
                    this.Accept(builder, DeviceAcceptHelper.Accept<BarbudaDeviceComponent>(this.barbudaComponent, visitor)),
                    this.Accept(builder, DeviceAcceptHelper.Accept<AntiguaDeviceComponent>(this.antiguaComponent, visitor)),
                    this.Accept(builder, DeviceAcceptHelper.Accept<JotunDeviceComponent>(this.jotunComponent, visitor)),
                    this.Accept(builder, DeviceAcceptHelper.Accept<RevenantDeviceComponent>(this.revenantComponent, visitor)),
                    this.Accept(builder, DeviceAcceptHelper.Accept<SpecOmegaDeviceComponent>(this.specOmegaComponent, visitor)),
                    this.Accept(builder, DeviceAcceptHelper.Accept<KauaiDeviceComponent>(this.kauaiComponent, visitor)),
                    this.Accept(builder, DeviceAcceptHelper.Accept<SurturDeviceComponent>(this.surturComponent, visitor)),
                    this.Accept(builder, DeviceAcceptHelper.Accept<SnarkDeviceComponent>(this.snarkComponent, visitor)),
                    this.Accept(builder, DeviceAcceptHelper.Accept<CrystalDeviceComponent>(this.crystalComponent, visitor)),
                    this.Accept(builder, DeviceAcceptHelper.Accept<BorealisDeviceComponent>(this.borealisDeviceComponent, visitor)),
                    this.Accept(builder, DeviceAcceptHelper.Accept<LightsabersDeviceComponent>(this.lightsabersComponent, visitor))
                };
            await Task.WhenAll(tasks);
            builder.ThrowIfExists();
        }

        /// <summary>
        /// All eleven families receive the same control data in field order. A throw from one child
        /// ends the loop early and faults the returned task.
        /// </summary>
        protected override async Task InternalProcessControlData(DeviceCommunicationData data)
        {
            this.barbudaComponent.ProcessControlData(data);
            this.antiguaComponent.ProcessControlData(data);
            this.jotunComponent.ProcessControlData(data);
            this.revenantComponent.ProcessControlData(data);
            this.specOmegaComponent.ProcessControlData(data);
            this.kauaiComponent.ProcessControlData(data);
            this.surturComponent.ProcessControlData(data);
            this.snarkComponent.ProcessControlData(data);
            this.crystalComponent.ProcessControlData(data);
            this.borealisDeviceComponent.ProcessControlData(data);
            this.lightsabersComponent.ProcessControlData(data);
            await CompletedTask.Empty;
        }

        /// <summary>
        /// Nine families take external temperature data here. Surtur and Snark are not called.
        /// </summary>
        protected override async Task InternalProcessExternalTemperatureData(DeviceCommunicationData data)
        {
            this.barbudaComponent.ProcessExternalTemperatureData(data);
            this.antiguaComponent.ProcessExternalTemperatureData(data);
            this.jotunComponent.ProcessExternalTemperatureData(data);
            this.revenantComponent.ProcessExternalTemperatureData(data);
            this.specOmegaComponent.ProcessExternalTemperatureData(data);
            this.crystalComponent.ProcessExternalTemperatureData(data);
            this.kauaiComponent.ProcessExternalTemperatureData(data);
            this.borealisDeviceComponent.ProcessExternalTemperatureData(data);
            this.lightsabersComponent.ProcessExternalTemperatureData(data);
            await CompletedTask.Empty;
        }

        /// <summary>
        /// Bridges a child's task to the shared builder. The exception list is appended only after
        /// the child's task completes, so the order of appends follows completion order, not field
        /// order.
        /// </summary>
        private async Task Accept(AggregateExceptionBuilder builder, Task<List<Exception>> task)
        {
            builder.Append(await task);
        }

        /// <summary>
        /// This method is not async, so an exception from a child is thrown synchronously to the
        /// caller instead of being wrapped in the returned task. Later families then miss the
        /// arrival notice.
        /// </summary>
        public Task OnDeviceArrival()
        {
            barbudaComponent.OnDeviceArrival();
            antiguaComponent.OnDeviceArrival();
            jotunComponent.OnDeviceArrival();
            revenantComponent.OnDeviceArrival();
            specOmegaComponent.OnDeviceArrival();
            kauaiComponent.OnDeviceArrival();
            surturComponent.OnDeviceArrival();
            snarkComponent.OnDeviceArrival();
            crystalComponent.OnDeviceArrival();
            borealisDeviceComponent.OnDeviceArrival();
            lightsabersComponent.OnDeviceArrival();

            return CompletedTask.Empty;
        }

        /// <summary>
        /// Each child is assigned once in the constructor. Adding a family means adding a field
        /// here and a call in every fan-out method that should reach it, including the task array
        /// in InternalAccept.
        /// </summary>
        private readonly BarbudaDeviceComponent barbudaComponent;
        private readonly AntiguaDeviceComponent antiguaComponent;
        private readonly JotunDeviceComponent jotunComponent;
        private readonly RevenantDeviceComponent revenantComponent;
        private readonly SpecOmegaDeviceComponent specOmegaComponent;
        private readonly KauaiDeviceComponent kauaiComponent;
        private readonly SurturDeviceComponent surturComponent;
        private readonly SnarkDeviceComponent snarkComponent;
        private readonly CrystalDeviceComponent crystalComponent;
        private readonly BorealisDeviceComponent borealisDeviceComponent;
        private readonly LightsabersDeviceComponent lightsabersComponent;
    }
}
