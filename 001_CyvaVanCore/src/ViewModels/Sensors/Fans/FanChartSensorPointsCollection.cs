/*
 * Holds the editable temperature-to-percentage points of a custom fan curve and keeps them
 * ordered. Points are built from stored Celsius settings or device set points, converted to the
 * sensor's current temperature unit, and written back in Celsius by ToCoolerCustomModeSettings.
 * Each point calls AdjustPointsLocations when its temperature or percentage changes. That method
 * clamps the moved point and shifts its neighbours, so temperatures rise by at least one degree
 * per point and percentages never fall.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Utils;
using GalaSoft.MvvmLight;

namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
    public class FanChartSensorPointsCollection
    {
        private const double MinTemperatureCelsiusDistance = 1;
        private const double MinPercentageDistance = 0;

        private readonly ConfigurableCustomFanSensorViewModel parentSensor;

        /// <summary>
        /// Guards against re-entry: each neighbour the adjustment moves calls back into
        /// AdjustPointsLocations through its own setter, and those nested calls return at once.
        /// </summary>
        private bool isInAdjustingMode = false;

        public FanChartSensorPointsCollection(CoolerCustomModeSettings settings, ConfigurableCustomFanSensorViewModel sensor, bool isReadOnly = true)
            : this(sensor, isReadOnly)
        {
            // Temperature and Percentage are paired by index, so Percentage must be at least as
            // long as Temperature.
            for (int i = 0; i < settings.Temperature.Length; i++)
            {
                Points.Add(CreateDataPoints(settings.Temperature[i], settings.Percentage[i]));
            }
        }

        public FanChartSensorPointsCollection(CoolerFanProfile.SetPoints points, ConfigurableCustomFanSensorViewModel sensor, bool isReadOnly = true)
            : this(sensor, isReadOnly)
        {
            var rpms = points.Fan;
            var temps = points.Temp;

            for (int i = 0; i < rpms.Length; i++)
            {
                // Pairs where either the temperature or the fan value is zero are skipped, so the
                // collection can hold fewer points than the arrays.
                if (temps[i] != 0 && rpms[i] != 0)
                {
                    Points.Add(CreateDataPoints(temps[i], rpms[i]));
                }
            }
        }

        private FanChartSensorPointsCollection(ConfigurableCustomFanSensorViewModel sensor, bool isReadOnly = true)
        {
            this.IsReadonlyMode = isReadOnly;
            this.parentSensor = sensor;
            Points = new ObservableCollection<FanSensorChartDataPoint>();
        }

        public ObservableCollection<FanSensorChartDataPoint> Points { get; private set; }
        
        public bool IsReadonlyMode { get; set; }

        public CoolerCustomModeSettings ToCoolerCustomModeSettings()
        {
            // Temperatures go back to Celsius and are rounded with Math.Round's default banker's
            // rounding, so 24.5 becomes 24 and 25.5 becomes 26; percentages are kept unchanged.
            return new CoolerCustomModeSettings(
                Points.Select(p => Math.Round(ConvertToCelsiusTemperature(p.Temperature))),
                Points.Select(p => p.Percentage));
        }

        public void AdjustPointsLocations(FanSensorChartDataPoint fixedPoint)
        {
            if (isInAdjustingMode || IsReadonlyMode)
            {
                return;
            }

            isInAdjustingMode = true;

            int fixedPointIndex = Points.IndexOf(fixedPoint);
            AdjustFixedPointLocation(fixedPoint);

            // Forward pass: each later point is pushed up to at least its predecessor plus the
            // minimum gap. In Celsius, with temperatures 30, 40 and 50, moving the middle point to
            // 55 leaves the last at 56 and the first at 30. The backward pass below mirrors this
            // for earlier points.
            for (int i = fixedPointIndex + 1; i < Points.Count; i++)
            {
                Points[i].Temperature = Math.Max(Points[i].Temperature, Points[i - 1].Temperature + GetMinTemperatureDistance());
                Points[i].Percentage = Math.Max(Points[i].Percentage, Points[i - 1].Percentage + MinPercentageDistance);
            }

            for (int i = fixedPointIndex - 1; i >= 0; i--)
            {
                Points[i].Temperature = Math.Min(Points[i].Temperature, Points[i + 1].Temperature - GetMinTemperatureDistance());
                Points[i].Percentage = Math.Min(Points[i].Percentage, Points[i + 1].Percentage - MinPercentageDistance);
            }

            isInAdjustingMode = false;
        }

        private void AdjustFixedPointLocation(FanSensorChartDataPoint fixedPoint)
        {
            int fixedPointIndex = Points.IndexOf(fixedPoint);
            // Room is reserved for every point before and after the fixed one. With five points,
            // index 1, Celsius, MinTemperature 20 and MaxTemperature 60, the fixed point is held
            // between 21 and 57 (60 minus 3 later points).
            int pointsBehindCount = Points.Count - 1 - fixedPointIndex; // 1 - means current point

            // For temperature
            double minTemperaturePosition = parentSensor.MinTemperature + (fixedPointIndex * GetMinTemperatureDistance());
            if (fixedPoint.Temperature < minTemperaturePosition)
            {
                fixedPoint.Temperature = minTemperaturePosition;
            }

            double maxTemperaturePosition = parentSensor.MaxTemperature - (pointsBehindCount * GetMinTemperatureDistance());
            if (fixedPoint.Temperature > maxTemperaturePosition)
            {
                fixedPoint.Temperature = maxTemperaturePosition;
            }

            // For Percentages
            double minPercentagePosition = parentSensor.MinChartValue + (fixedPointIndex * MinPercentageDistance);
            // The percentage gap is zero, so this check and the next reduce to clamping between
            // MinChartValue and MaxChartValue.
            if (fixedPoint.Percentage < minPercentagePosition)
            {
                fixedPoint.Percentage = minPercentagePosition;
            }

            double maxPercentagePosition = parentSensor.MaxChartValue - (pointsBehindCount * MinPercentageDistance);
            if (fixedPoint.Percentage > maxPercentagePosition)
            {
                fixedPoint.Percentage = maxPercentagePosition;
            }

            // On a ProDeviceFanSensorViewModel, a percentage strictly between 0 and 300 snaps to
            // an end: 160 becomes 300, while 150 and below become 0.
            if (parentSensor is ProDeviceFanSensorViewModel
                && fixedPoint.Percentage > 0
                && fixedPoint.Percentage < 300)
            {
                fixedPoint.Percentage = fixedPoint.Percentage > 150
                    ? 300
                    : 0;
            }
        }

        /// <summary>
        /// The one-degree Celsius gap expressed in the current unit: 1 in Celsius, 1.8 in
        /// Fahrenheit.
        /// </summary>
        private double GetMinTemperatureDistance()
        {
            if (parentSensor.CurrentTemperatureType == TemperatureType.Celsius)
            {
                return MinTemperatureCelsiusDistance;
            }
            else
            {
                return MinTemperatureCelsiusDistance * 1.8;
            }
        }

        private double ConvertCelsiusTemperature(double celsius)
        {
            if (parentSensor.CurrentTemperatureType == TemperatureType.Celsius)
            {
                return celsius;
            }
            else
            {
                return MeasurementUnitConvertUtil.ConvertToFahrenheit(celsius);
            }
        }

        private double ConvertToCelsiusTemperature(double temp)
        {
            if (parentSensor.CurrentTemperatureType == TemperatureType.Celsius)
            {
                return temp;
            }
            else
            {
                return MeasurementUnitConvertUtil.ConvertFromFahrenheit(temp);
            }
        }

        private FanSensorChartDataPoint CreateDataPoints(double temp, double fan)
        {
            // ParentCollection is set by the initializer after the constructor has assigned both
            // values, so building a point never triggers an adjustment.
            return new FanSensorChartDataPoint(ConvertCelsiusTemperature(temp), fan)
            {
                ParentCollection = this
            };
        }
    }
}
