using System;
using System.Collections.Generic;
using System.Windows.Input;

using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Core.ViewModels.Interfaces;

namespace CyvaVan.Core.ViewModels.Sensors
{
    /// <summary>
    /// Sensors are compared for sorting and identified uniquely. They support the dialog save/reset
    /// flow and belong to a parent device.
    /// </summary>
    public interface ISensorViewModel : IUniqueObject, IComparable<ISensorViewModel>, IComparable,
        ISensorConfigurationSupport, IParentDeviceViewModel
    {
        /// <summary>
        /// SensorOrderNumber is read-only, while Order can be set.
        /// </summary>
        int SensorOrderNumber { get; }

        string Name { get; set; }

        string DialogViewName { get; set; }

        int Order { get; set; }

        /// <summary>
        /// Validation method for Textbox
        /// </summary>
        bool IsDialogViewNameValid { get; }

        /// <summary>
        /// Command for "Copy To", which will display a menu
        /// </summary>
        ICommand CopyTo { get; }

        /// <summary>
        /// Position and location on the configuration tab canvas.
        /// </summary>
        ConfigurationTabSensorPosition Position { get; set; }

        /// <summary>
        /// Gets the sensor instance
        /// </summary>
        SensorInstance InstanceKey { get; }

        /// <summary>
        /// Gets copy configuration mode.
        /// </summary>
        CopyConfigurationMode CopyConfigurationMode { get; }

        /// <summary>
        /// Dispatches to the visitor overload that matches the sensor type.
        /// </summary>
        void Accept(ISensorViewModelVisitor visitor);

        /// <summary>
        /// Determines if sensor can copy current sensor configuration to other sensor.
        /// </summary>
        /// <param name="device">Sensor to compare.</param>
        /// <returns>True if device support copy else false.</returns>
        bool CanCopyToSensor(ISensorViewModel device);

        /// <summary>
        /// Copies current value and profile settings to others sensors.
        /// </summary>
        void CopyToSensors(List<ISensorViewModel> sensors, List<ProfileViewModel> profiles);

        /// <summary>
        /// Clears the sensor's stored per-profile settings.
        /// </summary>
        void ResetProfileSettings();
    }
}
