namespace CyvaVan.Core.Services
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using CyvaVan.Core.ViewModels.Sensors;

    /// <summary>
    /// Logs the graphed sensors (AppSettings.GraphingSensors) to the CSV file AppSettings.LogFilePath,
    /// one row every AppSettings.LoggingInterval seconds while logging is on.
    /// </summary>
    public class SensorLoggingService : ILoggingService
    {
        private const int DefaultIntervalSeconds = 5;

        private readonly IAppCommonServices services;
        private readonly object locker = new object();
        private Timer timer;
        private List<SensorViewModelBase<double>> sensors = new List<SensorViewModelBase<double>>();
        private string filePath;

        public SensorLoggingService(IAppCommonServices services)
        {
            this.services = services;
        }

        /// <summary>
        /// Starts a new block in the file: a header with the sensor names, then the rows.
        /// </summary>
        public void TurnOn()
        {
            lock (this.locker)
            {
                this.Refresh();
                this.WriteLine(string.Join(",", new[] { "Time" }.Concat(this.sensors.Select(s => Quote(s.Name)))));
                var interval = this.services.AppSettings.LoggingInterval > 0 ? this.services.AppSettings.LoggingInterval : DefaultIntervalSeconds;
                this.timer?.Dispose();
                this.timer = new Timer(_ => this.WriteRow(), null, TimeSpan.Zero, TimeSpan.FromSeconds(interval));
            }
        }

        public void TurnOff()
        {
            lock (this.locker)
            {
                this.timer?.Dispose();
                this.timer = null;
            }
        }

        /// <summary>
        /// New file, interval, sensors or names apply from a new header.
        /// </summary>
        public void UpdateSettings()
        {
            this.RestartIfWorking();
        }

        public void RestartIfWorking()
        {
            lock (this.locker)
            {
                if (this.timer != null)
                {
                    this.TurnOff();
                    this.TurnOn();
                }
            }
        }

        /// <summary>
        /// Takes the file and the logged sensors from the settings again.
        /// </summary>
        public void Refresh()
        {
            lock (this.locker)
            {
                this.filePath = this.services.AppSettings.LogFilePath;
                var logged = this.services.AppSettings.GraphingSensors.Select(s => s.UniqueId).ToList();
                this.sensors = SensorViewModelPool.Instance.Sensors.Data.OfType<SensorViewModelBase<double>>()
                    .Where(s => logged.Contains(s.GetUniqueIdentifier()))
                    .ToList();
            }
        }

        private void WriteRow()
        {
            lock (this.locker)
            {
                if (this.timer == null)
                {
                    return;
                }

                this.WriteLine(string.Join(",", new[] { DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) }
                    .Concat(this.sensors.Select(s => s.Value.ToString("0.##", CultureInfo.InvariantCulture)))));
            }
        }

        private void WriteLine(string line)
        {
            if (string.IsNullOrEmpty(this.filePath))
            {
                return;
            }

            try
            {
                File.AppendAllText(this.filePath, line + Environment.NewLine);
            }
            catch (IOException)
            {
                // A locked or vanished file skips this row; the next tick tries again.
            }
        }

        private static string Quote(string text) => "\"" + (text ?? string.Empty).Replace("\"", "\"\"") + "\"";
    }
}
