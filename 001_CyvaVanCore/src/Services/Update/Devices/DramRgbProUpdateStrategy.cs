/*
 * Updates the firmware of a DRAM LED sensor. Update either copies a given file into the firmware
 * update folder or downloads one for the sensor's parent device type, then starts the update on
 * the sensor and follows it through the sensor's events. Each stage is reported through the status
 * callback, and the sensor's progress events go to the progress callback. The update ends with
 * Completed once the sensor reports a version after loading, or with UpdateFailed on the sensor's
 * error event.
 */
namespace CyvaVan.Core.Services.Update.Devices
{
  using System;
  using System.IO;
  using System.Reactive.Linq;
  using System.Threading;
  using System.Threading.Tasks;
  using CyvaVan.Common.Shared.Utils;
  using CyvaVan.Core.ViewModels;
  using CyvaVan.Core.ViewModels.Sensors;

  public class DramRgbProUpdateStrategy : DeviceUpdateStrategyBase
  {
    private DramLedRgbProColorSensorViewModel sensor;
    /// <summary>
    /// Path of the firmware file handed to the sensor. MoveFirmware or DownloadFirmware sets it
    /// before UpdateFirmware reads it.
    /// </summary>
    private string fileLocation;

    public DramRgbProUpdateStrategy(
      DeviceViewModelsPool devicesPool,
      DramLedRgbProColorSensorViewModel sensor,
      Action<DeviceUpdateStatus> deviceUpdateStatusCallback,
      Action<int> progressCallback,
      CancellationToken cancellationToken)
      : base(devicesPool, deviceUpdateStatusCallback, progressCallback, cancellationToken)
    {
      this.sensor = sensor;
    }

    /// <summary>
    /// Only reports the status. It does not stop a copy, download or sensor update that is already
    /// running.
    /// </summary>
    public override void Cancel()
    {
      this.DeviceUpdateStatusCallback(DeviceUpdateStatus.Cancelled);
    }

    public override void Skip()
    {
      this.DeviceUpdateStatusCallback(DeviceUpdateStatus.Skipped);
    }

    public override async Task Update(string path)
    {
      try
      {
        bool moveSuccess = false;
        if (path != null)
        {
          // File.Exists short-circuits, so a missing file skips both the copy and the update.
          moveSuccess = File.Exists(path) && this.MoveFirmware(path);
        }
        else
        {
          moveSuccess = await this.DownloadFirmware();
        }
        if (moveSuccess)
        {
          this.UpdateFirmware();
        }
      }
      catch (OperationCanceledException)
      {
        this.DeviceUpdateStatusCallback(DeviceUpdateStatus.Cancelled);
      }
      catch (Exception)
      {
        // Any other exception, including one raised while UpdateFirmware starts the sensor, is
        // reported as BootFailed.
        this.DeviceUpdateStatusCallback(DeviceUpdateStatus.BootFailed);
      }
    }

    protected bool MoveFirmware(string path)
    {
      this.DeviceUpdateStatusCallback(DeviceUpdateStatus.Downloading);
      try
      {
        this.CancellationToken.ThrowIfCancellationRequested();
        string file = System.IO.Path.GetFileName(path);
        string folderPath = UtilFunctions.GetFirmwareUpdateFolderPath();
        string locationPath = System.IO.Path.Combine(folderPath, file);
        // A file already in the update folder is used in place. Otherwise it is copied there,
        // overwriting a file of the same name; for example, a path ending in x.bin becomes the
        // folder path combined with x.bin.
        if (path != locationPath)
        {
          if (!System.IO.Directory.Exists(folderPath))
          {
            System.IO.Directory.CreateDirectory(folderPath);
          }

          System.IO.File.Copy(path, locationPath, true);
        }

        this.fileLocation = locationPath;
        this.DeviceUpdateStatusCallback(DeviceUpdateStatus.DownloadCompleted);
      }
      catch (OperationCanceledException)
      {
        this.DeviceUpdateStatusCallback(DeviceUpdateStatus.Cancelled);
        return false;
      }
      catch (Exception)
      {
        this.DeviceUpdateStatusCallback(DeviceUpdateStatus.DownloadFailed);
        return false;
      }

      return true;
    }

    protected async Task<bool> DownloadFirmware()
    {
      this.DeviceUpdateStatusCallback(DeviceUpdateStatus.Downloading);
      try
      {
        this.CancellationToken.ThrowIfCancellationRequested();
        // The firmware is chosen by the parent device's type, not by the sensor.
        var deviceInstance = sensor.ParentDevice.InstanceKey;
        this.fileLocation = await FirmwareUpdateDownloader.LoadFirmware(deviceInstance.DeviceTypeInfo, this.CancellationToken);
        this.DeviceUpdateStatusCallback(DeviceUpdateStatus.DownloadCompleted);
      }
      catch (OperationCanceledException)
      {
        this.DeviceUpdateStatusCallback(DeviceUpdateStatus.Cancelled);
        return false;
      }
      catch (Exception)
      {
        this.DeviceUpdateStatusCallback(DeviceUpdateStatus.DownloadFailed);
        return false;
      }

      return true;
    }

    private void UpdateFirmware()
    {
      this.DeviceUpdateStatusCallback(DeviceUpdateStatus.Updating);
      // Checked before subscribing, so a cancellation here leaves no handlers on the sensor, and
      // Update reports it as Cancelled.
      this.CancellationToken.ThrowIfCancellationRequested();

      this.sensor.FirmwareLoaded += this.DramFirmwareLoaded;
      this.sensor.FirmwareUpdateError += this.DramFirmwareUpdateError;
      this.sensor.FirmwareProcess += this.DramFirmwareProcess;
      this.sensor.UpdateFirmware(this.fileLocation);
    }

    protected void DramFirmwareProcess(object sender, int e)
    {
      this.ProgressCallback(e);
    }

    private void DramFirmwareLoaded(object sender, EventArgs e)
    {
      this.UnsubscribeFromSensor();
      this.DeviceUpdateStatusCallback(DeviceUpdateStatus.WaitingForDevice);
      // Take(1) completes the update on the first version report only and then ends the
      // subscription.
      this.sensor.OnSetVersion.Take(1).Subscribe(s =>
      {
        this.DeviceUpdateStatusCallback(DeviceUpdateStatus.Completed);
      });
    }

    private void DramFirmwareUpdateError(object sender, EventArgs e)
    {
      // Unsubscribing first stops further progress and error events from reaching this strategy.
      this.UnsubscribeFromSensor();
      this.DeviceUpdateStatusCallback(DeviceUpdateStatus.UpdateFailed);
    }

    protected void UnsubscribeFromSensor()
    {
      this.sensor.FirmwareLoaded -= this.DramFirmwareLoaded;
      this.sensor.FirmwareUpdateError -= this.DramFirmwareUpdateError;
      this.sensor.FirmwareProcess -= this.DramFirmwareProcess;
    }
  }
}
