using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using Xunit;

namespace CyvaVan.Tests
{
    public class DevicesDefinitionsTests
    {
        [Fact]
        public void FanCurveInterpolatesBetweenPointsAndClampsAtEnds()
        {
            var points = new CoolerFanProfile.SetPoints(new byte[] { 30, 40, 50 }, new[] { 20, 40, 100 });
            Assert.Equal(30, points.Interpolate(35.9));
            // Outside the table the end values hold: 10 gives the first point's 20, and 70 gives
            // the last point's 100.
            Assert.Equal(20, points.Interpolate(10));
            Assert.Equal(100, points.Interpolate(70));
        }
    }
}
