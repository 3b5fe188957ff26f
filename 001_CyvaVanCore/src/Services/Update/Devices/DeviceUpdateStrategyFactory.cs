/*
 * Picks the update strategy for one row of the device list by testing the row and its device
 * against known view model types in a fixed order. Each strategy gets the factory's shared device
 * pool and cancellation token, plus the caller's status and progress callbacks. Cancelling that
 * one token therefore reaches every strategy built here. A row that matches nothing gets
 * DeviceUpdateStrategyBase.Empty rather than null.
 */
namespace CyvaVan.Core.Services.Update.Devices
{
  using System;
  using System.Threading;
  using CyvaVan.Core.ViewModels;
  using CyvaVan.Core.ViewModels.BarbudaAntigua.Antigua;
  using CyvaVan.Core.ViewModels.BarbudaAntigua.Barbuda;
  using CyvaVan.Core.ViewModels.BarbudaAntigua.Jotun;
  using CyvaVan.Core.ViewModels.ModalDialog;
  using CyvaVan.Core.ViewModels.ProDevices.Crystal;
  using CyvaVan.Core.ViewModels.ProDevices.Revenant;
  using CyvaVan.Core.ViewModels.ProDevices.Snark;
  using CyvaVan.Core.ViewModels.ProDevices.SpecOmega;
  using CyvaVan.Core.ViewModels.ProDevices.Surtur;

  /// <summary>
  /// Holds no state apart from the pool and the token, so one instance can serve any number of
  /// GetStrategy calls.
  /// </summary>
  public class DeviceUpdateStrategyFactory
  {
    /// <summary>
    /// Handed to every strategy this factory creates. It and the token are assigned only in the
    /// constructor.
    /// </summary>
    private DeviceViewModelsPool devicesPool;
    private CancellationToken cancellationToken;

    /// <summary>
    /// Only keeps the values. The strategies read the token's cancellation state later, not this
    /// constructor.
    /// </summary>
    public DeviceUpdateStrategyFactory(DeviceViewModelsPool devicesPool, CancellationToken cancellationToken)
    {
      this.devicesPool = devicesPool;
      this.cancellationToken = cancellationToken;
    }

    /// <summary>
    /// The first matching branch wins: a row whose device is a CrystalBootloaderDeviceViewModel
    /// fails every earlier test and gets a CrystalBootloaderUpdateStrategy. If a listed type
    /// derived from one tested earlier, its branch would never be reached. devicesItem must not be
    /// null, because the first test is false for null but the next one reads its Device.
    /// </summary>
    public DeviceUpdateStrategyBase GetStrategy(BaseDevicesItemViewModel devicesItem, Action<DeviceUpdateStatus> statusCallback, Action<int> progressCallback)
    {
      // Stays the result when no branch matches, so callers always receive a strategy object.
      DeviceUpdateStrategyBase strategy = DeviceUpdateStrategyBase.Empty;
        
        // A memory-module row stands for one LED sensor of the DRAM device, so it is matched on
        // the row before the device.
        if (devicesItem is DramLedSensorDevicesItemViewModel dramLedItem)
        {
            // Only this strategy is handed a sensor. Every other branch passes devicesItem.Device.
            strategy = new DramRgbProUpdateStrategy(this.devicesPool, dramLedItem.Sensor, statusCallback, progressCallback, this.cancellationToken);
        }
        else if (devicesItem.Device is BarbudaDeviceViewModel)
        {
            // Families are tested in pairs, the normal device first and then its bootloader. Each
            // as cast repeats the is test just before it, so the argument passed here is never
            // null.
            strategy = new BarbudaUpdateStrategy(this.devicesPool, devicesItem.Device as BarbudaDeviceViewModel, statusCallback, progressCallback, this.cancellationToken);
        }
        else if (devicesItem.Device is BarbudaBootloaderDeviceViewModel)
        {
            strategy = new BarbudaBootloaderUpdateStrategy(this.devicesPool, devicesItem.Device as BarbudaBootloaderDeviceViewModel, statusCallback, progressCallback, this.cancellationToken);
        }
        else if (devicesItem.Device is AntiguaLedDeviceViewModel)
        {
            // Antigua is matched on its LED view model rather than on a plain device type.
            strategy = new AntiguaUpdateStrategy(this.devicesPool, devicesItem.Device as AntiguaLedDeviceViewModel, statusCallback, progressCallback, this.cancellationToken);
        }
        else if (devicesItem.Device is AntiguaBootloaderDeviceViewModel)
        {
            strategy = new AntiguaBootloaderUpdateStrategy(this.devicesPool, devicesItem.Device as AntiguaBootloaderDeviceViewModel, statusCallback, progressCallback, this.cancellationToken);
        }
        else if (devicesItem.Device is JotunDeviceViewModel)
        {
            strategy = new JotunUpdateStrategy(this.devicesPool, devicesItem.Device as JotunDeviceViewModel, statusCallback, progressCallback, this.cancellationToken);
        }
        else if (devicesItem.Device is JotunBootloaderDeviceViewModel)
        {
            strategy = new JotunBootloaderUpdateStrategy(this.devicesPool, devicesItem.Device as JotunBootloaderDeviceViewModel, statusCallback, progressCallback, this.cancellationToken);
        }
        else if (devicesItem.Device is RevenantDeviceViewModel)
        {
          strategy = new RevenantUpdateStrategy(this.devicesPool, devicesItem.Device as RevenantDeviceViewModel, statusCallback, progressCallback, this.cancellationToken);
        }
        else if (devicesItem.Device is RevenantBootloaderDeviceViewModel)
        {
          strategy = new RevenantBootloaderUpdateStrategy(this.devicesPool, devicesItem.Device as RevenantBootloaderDeviceViewModel, statusCallback, progressCallback, this.cancellationToken);
        }
        else if (devicesItem.Device is AsetekCoolerProViewModel)
        {
            // Asetek coolers have a single branch with no bootloader counterpart.
            strategy = new AsetekProUpdateStrategy(this.devicesPool, devicesItem.Device as AsetekCoolerProViewModel, statusCallback, progressCallback, this.cancellationToken);
        }
        else if (devicesItem.Device is SpecOmegaLedDeviceViewModel)
        {
          strategy = new SpecOmegaUpdateStrategy(this.devicesPool, devicesItem.Device as SpecOmegaLedDeviceViewModel, statusCallback, progressCallback, this.cancellationToken);
        }
        else if (devicesItem.Device is SpecOmegaBootloaderDeviceViewModel)
        {
          strategy = new SpecOmegaBootloaderUpdateStrategy(this.devicesPool, devicesItem.Device as SpecOmegaBootloaderDeviceViewModel, statusCallback, progressCallback, this.cancellationToken);
        }
        else if (devicesItem.Device is SnarkLedDeviceViewModel)
        {
            strategy = new SnarkUpdateStrategy(this.devicesPool, devicesItem.Device as SnarkLedDeviceViewModel, statusCallback, progressCallback, this.cancellationToken);
        }
        else if (devicesItem.Device is SnarkBootloaderDeviceViewModel)
        {
          strategy = new SnarkBootloaderUpdateStrategy(this.devicesPool, devicesItem.Device as SnarkBootloaderDeviceViewModel, statusCallback, progressCallback, this.cancellationToken);
        }
        else if (devicesItem.Device is SurturDeviceViewModel)
        {
          strategy = new SurturUpdateStrategy(this.devicesPool, devicesItem.Device as SurturDeviceViewModel, statusCallback, progressCallback, this.cancellationToken);
        }
        else if (devicesItem.Device is SurturBootloaderDeviceViewModel)
        {
          strategy = new SurturBootloaderUpdateStrategy(this.devicesPool, devicesItem.Device as SurturBootloaderDeviceViewModel, statusCallback, progressCallback, this.cancellationToken);
        }
        else if (devicesItem.Device is CrystalDeviceViewModel)
        {
          strategy = new CrystalUpdateStrategy(this.devicesPool, devicesItem.Device as CrystalDeviceViewModel, statusCallback, progressCallback, this.cancellationToken);
        }
        else if (devicesItem.Device is CrystalBootloaderDeviceViewModel)
        {
          strategy = new CrystalBootloaderUpdateStrategy(this.devicesPool, devicesItem.Device as CrystalBootloaderDeviceViewModel, statusCallback, progressCallback, this.cancellationToken);
        }

        // Returns a new strategy object on every call when a branch matched; nothing is cached.
        return strategy;
    }
  }
}
