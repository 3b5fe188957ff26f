/*
 * Checks two pure helpers: interpolation and clamping on a cooler fan curve, and the names Pro fan
 * sensors get from their fan index.
 */
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using Xunit;

namespace CyvaVan.Tests
{
    public class DevicesDefinitionsTests
    {
        [Fact]
        public void FanCurveInterpolatesBetweenPointsAndClampsAtEnds()
        {
            var points = new CoolerFanProfile.SetPoints(new byte[] { 30, 40, 50 }, new[] { 20, 40, 100 });
            // The expected 30 is the curve's value at 35, halfway between 20 and 40; a straight
            // line through 35.9 would give about 31.8.
            Assert.Equal(30, points.Interpolate(35.9));
            // Temperatures below the first point and above the last give the end values, 20 and
            // 100.
            Assert.Equal(20, points.Interpolate(10));
            Assert.Equal(100, points.Interpolate(70));
        }

        [Fact]
        public void ProFanPowerAndSpeedSensorsAreNamedByTheirFan()
        {
            // Index1 is named "Fan #2": the index counts from zero, but the name counts from one.
            Assert.Equal("Fan #2", ProDeviceUtils.GetSensorName(ProDeviceSensorType.FanPower, ProDeviceFanIndexType.Index1));
            Assert.Equal("Fan #2", ProDeviceUtils.GetSensorName(ProDeviceSensorType.FanSpeed, ProDeviceFanIndexType.Index1));
        }
    }
}
