/*
 * Asetek V2 fan sensor whose temperature group can be read and changed, and which publishes every
 * group change. The protected Group setter stores the value through the base class and then pushes
 * the stored value to an Rx subject. GroupChange exposes that subject as an observable, so
 * subscribers see only changes made after they subscribe. The default group is the V2 cooler's
 * temperature sensor.
 */
using System;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.Coolit;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.BarbudaAntigua.Barbuda;
using CyvaVan.Core.ViewModels.Coolit;
using CyvaVan.Core.ViewModels.Interfaces;
using CyvaVan.Core.ViewModels.ProDevices;
using CyvaVan.Module.HidDevices.Coolit;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
    public class AsetekV2FanSensorViewModel : AsetekFanSensorViewModel, IGroupChangeble
    {
        private readonly System.Reactive.Subjects.ISubject<ISensorViewModel> groupSubject =
            new System.Reactive.Subjects.Subject<ISensorViewModel>();

        public AsetekV2FanSensorViewModel(DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices)
            : base(parent, sensorName, appCommonServices)
        {
        }

        public override GroupSupportType GroupSupportType
        {
            get { return GroupSupportType.ReadWrite; }
        }

        public override ISensorViewModel GetDefaultGroup()
        {
            // Requires an AsetekCoolerV2ViewModel parent; for any other parent the as cast gives
            // null and this line throws.
            return (ParentDevice as AsetekCoolerV2ViewModel).TemperatureSensor;
        }

        public override ISensorViewModel Group
        {
            get
            {
                return base.Group;
            }

            protected set
            {
                base.Group = value;
                // Emits base.Group rather than value, so observers receive whatever the base
                // setter actually kept.
                groupSubject.OnNext(base.Group);
            }
        }

        public System.IObservable<ISensorViewModel> GroupChange => groupSubject;
    }
}
