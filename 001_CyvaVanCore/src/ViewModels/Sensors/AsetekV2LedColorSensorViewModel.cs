/*
 * Makes a v2 Asetek LED color sensor follow a group chosen elsewhere. When an optional group
 * source is passed, each group it pushes replaces this sensor's Group. The user cannot change the
 * group, and the default group is taken from the fan sensor of the parent cooler.
 */
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Interfaces;
using CyvaVan.Core.ViewModels.Sensors.Fans;
using System;
using System.Reactive;

namespace CyvaVan.Core.ViewModels.Sensors
{
    /// <summary>
    /// Represents LED color sensor of v2 Asetek LED
    /// </summary>
    public class AsetekV2LedColorSensorViewModel : AsetekLedColorSensorViewModel
    {
        /// <inheritdoc />
        public AsetekV2LedColorSensorViewModel(
            DeviceViewModelBase parent,
            String sensorName,
            IAppCommonServices appCommonServices,
            IGroupChangeble groupChangeble = null)
            : base(parent, sensorName, appCommonServices)
        {
            Subscribe(groupChangeble);
        }

        /// <inheritdoc />
        public override GroupSupportType GroupSupportType { get { return GroupSupportType.ReadOnly; } }

        /// <inheritdoc />
        public override ISensorViewModel GetDefaultGroup()
        {
            // Assumes the parent is an AsetekCoolerV2ViewModel whose fan sensor is an
            // AsetekV2FanSensorViewModel; otherwise an as-cast yields null and this line throws.
            return ((ParentDevice as AsetekCoolerV2ViewModel).FanSensor as AsetekV2FanSensorViewModel).Group;
        }

        private void Subscribe(IGroupChangeble groupChangeble)
        {
            // Without a source, the group stays at whatever the base assigned.
            if (groupChangeble != null)
            {
                groupChangeble.GroupChange.Subscribe(OnGroupChanged);
            }
        }

        private void OnGroupChanged(ISensorViewModel group)
        {
            Group = group;
        }
    }
}
