/*
 * Abstract generic sensor base that adds no members of its own. Its constructor only forwards the
 * sensor id, parent, name and services to the grouped configurable fan base. Subclasses supply the
 * concrete id type, which the struct constraint limits to value types.
 */
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.Coolit;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.BarbudaAntigua.Barbuda;
using CyvaVan.Core.ViewModels.Coolit;
using CyvaVan.Core.ViewModels.Interfaces;
using CyvaVan.Core.ViewModels.ProDevices;
using CyvaVan.Module.HidDevices.Coolit;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
    public abstract class ConfigurableFanPumpSensorViewModel<T>: ConfigurableFanSensorWithGroupViewModel<T> where T : struct
    {
        protected ConfigurableFanPumpSensorViewModel(T sensorId, DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices) : base(sensorId, parent, sensorName, appCommonServices)
        {
        }
    }
}
