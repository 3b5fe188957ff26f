/*
 * Pro-device view model for Jotun. Data handling and sensor creation come from the base class,
 * which runs first with the same instance, services and factory; this constructor then only sets
 * the title and prefix.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.LedEffects;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.ProDevices;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using CyvaVan.Core.ViewModels.Sensors.LedStrips;
using GalaSoft.MvvmLight.CommandWpf;
using System.Reactive;
using System.Reactive.Linq;

namespace CyvaVan.Core.ViewModels.BarbudaAntigua.Jotun
{
    public sealed class JotunDeviceViewModel : ProDeviceDeviceViewModel
    {
        public JotunDeviceViewModel(DeviceInstance instance, IAppCommonServices appCommonServices, SensorViewModelFactory factory) : base(instance, appCommonServices, factory)
        {
            Title = "Jotun.Title";
            // The prefix is assigned after the base constructor has finished, so any use of it
            // inside that constructor sees the earlier value.
            DeviceNameForSensorPrefix = "1000D";
        }
    }
}
