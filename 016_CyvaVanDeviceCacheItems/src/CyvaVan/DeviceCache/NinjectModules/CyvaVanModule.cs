using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.Logger;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Devices.Zalvivo.Factories;
using CyvaVan.Module.AsetekCooler;
using CyvaVan.Module.AsetekCooler.AsetekPro;
using CyvaVan.Module.CpuIdDevice;
using CyvaVan.Module.Dram;
using CyvaVan.Module.HidDevices;
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.ProDevices;
using CyvaVan.Service.Common.Components;
using CyvaVan.Service.Common.Core;
using CyvaVan.Service.Common.Interfaces;
using CyvaVan.Service.Common.Logger;
using CyvaVan.Service.Common.Services;
using CyvaVan.Module.AsetekCooler.Mocks;
using CyvaVan.Module.Dram.Mocks;
using CyvaVan.Module.CpuId.Mocks;
using CyvaVan.Module.HidDevices.Coolit;
using CyvaVan.Module.HidDevices.Mocks;
using CyvaVan.DeviceCache.Services;
using Ninject.Modules;

namespace CyvaVan.DeviceCache.NinjectModules
{
	/// <summary>
	/// Provides Ninject configuration on Service
	/// </summary>
	public abstract class CyvaVanModule : NinjectModule
	{
		private readonly int pause;

		/// <summary>
		/// Loads the module into the kernel.
		/// </summary>
		public override void Load()
		{
			Bind<ISettingsCollection>().To<AppSettingsCollection>();
			Bind<IProDeviceCommunicationProvider>().To<ProDeviceCommunicationProvider>();
			Bind<IAsetekCoolerProCommunicationProvider>().To<AsetekCoolerProCommunicationProvider>();
			Bind<IPlatinumDeviceCommunicator>().To<PlatinumDeviceCommunicator>();
			Bind<IReadableSettings>().To<ReadableSettingsFake>();
			// One singleton instance answers all three types, so the debug logging settings are
			// shared by every consumer.
			Bind<DebugLoggingService, IContainsDebugLoggingSettings, IContainsDebugLoggingServiceInteractionSettings>()
				.To<DebugLoggingService>()
				.InSingletonScope();

			Bind<IGroupsService>()
				.To<GroupsServiceFake>()
				.InSingletonScope();

			Bind<IInitialDevicesSettingsMonitor>()
				.To<InitialDevicesSettingsMonitorFake>()
				.InSingletonScope();

			// NLog override
			Bind<NLogConfigurator>().To<ServiceNLogConfigurator>();

			// The pause given to the module reaches the devices monitor through a constructor
			// argument that must stay named "pause".
			Bind<IDevicesMonitor>()
				.To<DevicesMonitor>()
				.InSingletonScope()
				.WithConstructorArgument("pause", pause);

			// Runs last so subclasses add their device bindings after the shared ones are in
			// place.
			DoLoadDependencies();
		}

		protected abstract void DoLoadDependencies();

		public CyvaVanModule(int pause)
		{
			this.pause = pause;
		}
	}

	/// <summary>
	/// Provides Ninject configuration on Service
	/// </summary>
	public class ProductionModule : CyvaVanModule
	{
		protected override void DoLoadDependencies()
		{
			Bind<IFlextronicsFactory>().To<FlextronicsDeviceFactory>();
			Bind<IAsetekCoolerComponent>().To<AsetekCoolerComponent>();
			Bind<IHidDeviceComponent>().To<HidDevicesComponent>();
			Bind<IProDevicesComponent>().To<ProDevicesComponent>();
			Bind<ICpuIdComponent>().To<CpuIdAvailabilityStateComponent>();
			Bind<IDramComponent>().To<DramComponentTimingsOnly>();
			Bind<IClientSpecificDevicesComponent>().To< DisplayAdapterExternalComponent>();
			Bind<IPlatinumDeviceComponent>().To<PlatinumDeviceComponent>();
            Bind<IVirtualDeviceComponent>().To<VirtualDeviceComponent>();
		}

		public ProductionModule(int pause) : base(pause) { }
	}

	#region TestModule

	/// <summary>
	/// Binds mock components as constants so tests can reach the same instances the kernel hands
	/// out.
	/// </summary>
	internal class TestModule : CyvaVanModule
	{
		private readonly bool isSetDevices;

		private readonly bool isAllDevices;

		private readonly FlextronicsMockFactory flextronicsFactory = new FlextronicsMockFactory();

		private readonly AsetekCoolerComponentMock asetekComponent = new AsetekCoolerComponentMock();

		private readonly HidDeviceComponentMock hidComponent = new HidDeviceComponentMock();

		private readonly DramComponentMock dramComponent = new DramComponentMock();

		private readonly CpuIdComponentMock cpuIdComponent = new CpuIdComponentMock();

	    public FlextronicsMockFactory FlextronicsFactory
	    {
	        get { return flextronicsFactory; }
	    }

		protected override void DoLoadDependencies()
		{
			// The all-devices flag wins over the single-device flag when both are set.
			if (isAllDevices)
			{
				SetupAllTestDevices();
			}
			else if (isSetDevices)
			{
				SetupTestDevices();
			}
            
			// Fake devices are added before binding, so the kernel returns the mocks already
			// populated.
			Bind<IFlextronicsFactory>().ToConstant(flextronicsFactory);
			Bind<IAsetekCoolerComponent>().ToConstant(asetekComponent);
			Bind<IHidDeviceComponent>().ToConstant(hidComponent);
			Bind<IDramComponent>().ToConstant(dramComponent);
			Bind<ICpuIdComponent>().ToConstant(cpuIdComponent);
			Bind<IProDevicesComponent>().To<ProDevicesComponent>();
			Bind<IClientSpecificDevicesComponent>().To<ClientSpecificDevicesComponent>();
			Bind<IPlatinumDeviceComponent>().To<PlatinumDeviceComponent>();
			Bind<IVirtualDeviceComponent>().To<VirtualDeviceComponent>();
		}

		private void SetupAllTestDevices()
		{
			// Aseteks
			asetekComponent.AddFakeDevices(3);

			asetekComponent.AddFakeDevices_v2(3);
			
			// Flextronics
			flextronicsFactory.EnumeratorInstance.AddFlextronicsDevices(4);

			// HID devices
			hidComponent.AddFakeHXPowerSupplyUnit(5);
			hidComponent.AddFakeIxsavoDevice();

			// Coolit
			hidComponent.AddFakeCoolitDevices(new CoolitModel[]
			{
				CoolitModel.EliteAcPump, CoolitModel.EliteAcPumpH115, CoolitModel.EliteAcPumpH115i, 
				CoolitModel.EliteAcPumpH150i, CoolitModel.EliteAcPumpH80i, CoolitModel.EliteAcPumpH100i,
				CoolitModel.EliteAcPumpH100
			});

			// DRAM
			dramComponent.Enabled = true;

			// CPU, board and drives
			cpuIdComponent.Enabled = true;
		}

		private void SetupTestDevices()
		{
			flextronicsFactory.EnumeratorInstance.AddFlextronicsDevices(1);
		}

		internal TestModule(bool setTestDevice, bool allDevices, int pause) : base(pause)
		{
			isSetDevices = setTestDevice;
			isAllDevices = allDevices;
		}
	}

	#endregion
}
