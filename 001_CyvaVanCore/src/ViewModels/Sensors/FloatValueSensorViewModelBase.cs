using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors.Charts;
using System;

namespace CyvaVan.Core.ViewModels.Sensors
{
    /// <summary>
    /// Base class for tiles representing floating point value measurements.
    /// </summary>
    public abstract class FloatValueSensorViewModelBase : SensorViewModelBase<Double>
    {
        /// <summary>
        /// The chart history is fed with every new value from OnValue, for the life of the sensor.
        /// </summary>
        private readonly SensorChartViewModel chartData;

        /// <summary>
        /// Creates valid instance of <see cref="FloatValueSensorViewModelBase"/>.
        /// </summary>
        /// <param name="parent">ViewModel of device that the new sensor belongs to. Can be <c>null</c>.</param>
        /// <param name="measurementUnit">String key resource that names the unit of measurement e.g. <c>"C|F"</c></param>
        /// <param name="sensorName">Sensor name</param>
        protected FloatValueSensorViewModelBase(DeviceViewModelBase parent,
            string measurementUnit, string sensorName, IAppCommonServices appCommonServices,
            int sensorOrderNumber = -1)
            : base(parent, measurementUnit, sensorName, appCommonServices, sensorOrderNumber)
        {
            chartData = new SensorChartViewModel(this, appCommonServices);
            // The subscription result is never kept, so the chart keeps receiving values until the
            // OnValue source ends.
            OnValue.Subscribe(chartData.OnNextValue);
        }

        public SensorChartViewModel ChartData
        {
            get { return chartData; }
        }

        /// <summary>
        /// Decides about fan speed scaling in correspondence to CLH
        /// </summary>
        public virtual SensorUnitScaleType UnitScaleType
        {
            get { return SensorUnitScaleType.Regular; }
        }

        /// <summary>
        /// Turns a display value into the unit the device uses. By default the two are the same,
        /// and subclasses override it for units such as Fahrenheit.
        /// </summary>
        public virtual double ConvertToDeviceDataFormat(double value)
        {
            return value;
        }

        public virtual double ConvertFromDeviceDataFormat(double value)
        {
            return value;
        }

        public virtual void ChartDataResetMinMax()
        {
            ChartData.ResetMinMax();
        }

        public override void Accept(ISensorViewModelVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
