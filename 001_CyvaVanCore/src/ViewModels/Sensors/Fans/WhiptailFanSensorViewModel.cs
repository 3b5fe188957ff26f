/*
 * Whiptail fan sensor that reuses the Coolit fan behavior but narrows its limits to 15–100 percent
 * and 500–4000 speed. It supports reading and writing a temperature group, which defaults to the
 * CPU temperature.
 */
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using System.Reactive.Linq;

namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
  public class WhiptailFanSensorViewModel : CoolitFanSensorViewModel
  {
    public WhiptailFanSensorViewModel(CoolitSensorID sensorId, DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices)
      : base(sensorId, parent, sensorName, appCommonServices)
    {
    }

    #region Overrides of FanSensorViewModelBase
    public override int MaxPercentage => 100;

    public override int MinPercentage => 15;

    public override int  MaxSpeed    => WHIPTAIL_FAN_MAX_SPEED;

    public override int  MinSpeed    => WHIPTAIL_FAN_MIN_SPEED;

    public override GroupSupportType GroupSupportType => GroupSupportType.ReadWrite;

    protected override FanPumpType FanPumpType => FanPumpType.WhiptailFanPump;

    #endregion
    /// <summary>
    /// Bounds returned by MaxSpeed and MinSpeed.
    /// </summary>
    private const int WHIPTAIL_FAN_MAX_SPEED = 4000;

    private const int WHIPTAIL_FAN_MIN_SPEED = 500;

    #region Overrides of CoolitSensorViewModelBase
    /// <inheritdoc />
    public override ISensorViewModel GetDefaultGroup()
    {
      return GetCpuTemp();
    }
    #endregion
  }
}
