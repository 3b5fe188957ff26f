/*
 * Counts consecutive open, write and read failures for one device and decides when to restart it
 * through DisableHardwareHelper. Instances are pooled by a path built from VID, PID and serial, so
 * every SI_DeviceNative for the same device shares the counters and the hold-off. Each Fail method
 * returns true only when its limit was reached and a restart reported Success. Callers then retry
 * once and call SetTimeout if that retry fails, which blocks further restarts for an hour.
 */
using System;

using System.Collections.Generic;

using CyvaVan.Common.Shared.Logger;

namespace SiUSBXpWrapper
{
    internal class SI_DeviceRestartHandler
    {
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }

            set
            {
                this.enabled = value;
            }
        }

        private const int ReadFailsCountLimit = 5;
        private const int WriteFailsCountLimit = 5;
        private const int OpenFailsCountLimit = 3;

        private readonly ILog logger;
        private readonly string path;
        private int readFailsCount;
        private int writeFailsCount;

        /// <summary>
        /// Starts at 2 with a limit of 3, so the first failed open on a new handler already
        /// attempts a restart. After that, a restart takes three consecutive failures (1, 2, 3),
        /// because each attempt resets the count to 0.
        /// </summary>
        private int openFailsCount = 2;
        /// <summary>
        /// MinValue lets the first restart run at once.
        /// </summary>
        private DateTime nextTryLimit = DateTime.MinValue;
        /// <summary>
        /// Last whole-minute value logged while waiting, so the waiting message is written once for
        /// each distinct minute value.
        /// </summary>
        private int lastMinuteMessage = -1;
        private bool enabled = true;

        private SI_DeviceRestartHandler(ILog logger, string path)
        {
            this.logger = logger;
            this.path = path;
        }

        /// <summary>
        /// Keyed by device path; the logger passed in for the first device with a given path is
        /// kept for all later ones.
        /// </summary>
        private static Dictionary<string, SI_DeviceRestartHandler> pool = new Dictionary<string, SI_DeviceRestartHandler>();
        public static SI_DeviceRestartHandler Get(ILog logger, SI_DeviceNative device)
        {
            // For example, VID "abcd", PID "12ef" and serial "x1" give USB\VID_ABCD&PID_12EF\X1,
            // so ids that differ only in case share one handler.
            var path = $@"USB\VID_{device.Vid.ToUpper()}&PID_{device.Pid.ToUpper()}\{device.Serial.ToUpper()}";
            if (!pool.ContainsKey(path))
            {
                pool[path] = new SI_DeviceRestartHandler(logger, path);
            }

            return pool[path];
        }

        public void OpenSuccess()
        {
            this.openFailsCount = 0;
        }

        public bool OpenFail()
        {
            this.openFailsCount++;
            if (this.openFailsCount >= OpenFailsCountLimit)
            {
                this.WriteLog($"Open was failed {this.openFailsCount} time(s). Need to restart devices");

                this.openFailsCount = 0;
                return this.RestartDevice();
            }

            return false;
        }

        public void WriteSuccess()
        {
            this.writeFailsCount = 0;
        }

        public bool WriteFail()
        {
            this.writeFailsCount++;
            if (this.writeFailsCount >= WriteFailsCountLimit)
            {
                this.WriteLog($"Write was failed {this.writeFailsCount} time(s). Need to restart devices");

                this.writeFailsCount = 0;
                return this.RestartDevice();
            }

            return false;
        }

        public void ReadSuccess()
        {
            this.readFailsCount = 0;
        }

        public bool ReadFail()
        {
            this.readFailsCount++;
            if (this.readFailsCount >= ReadFailsCountLimit)
            {
                this.WriteLog($"Read was failed {this.readFailsCount} time(s). Need to restart devices");

                this.readFailsCount = 0;
                return this.RestartDevice();
            }

            return false;
        }

        /// <summary>
        /// Does not extend a hold-off that is still running.
        /// </summary>
        public void SetTimeout()
        {
            if (DateTime.Now > this.nextTryLimit)
            {
                this.WriteLog("Set timeout for 1 hour");
                this.nextTryLimit = DateTime.Now.AddHours(1);
            }
        }

        /// <summary>
        /// Restarts only when the hold-off has passed and Enabled is true; any result other than
        /// Success starts the hold-off. Otherwise, the remaining whole minutes are logged,
        /// truncated, so 59.7 minutes is logged as 59.
        /// </summary>
        private bool RestartDevice()
        {
            if (DateTime.Now > this.nextTryLimit && this.Enabled)
            {
                var result = DisableHardwareHelper.RestartDevices(this.path);
                if (result == DisableDeviceResult.Success)
                {
                    return true;
                }

                this.SetTimeout();
            }
            else
            {
                int currentMinute = (int)(this.nextTryLimit - DateTime.Now).TotalMinutes;
                if (currentMinute != this.lastMinuteMessage)
                {
                    this.lastMinuteMessage = currentMinute;
                    this.WriteLog($"Next restart of device will be after {this.lastMinuteMessage} minute(s)");
                }
            }

            return false;
        }

        private void WriteLog(string message)
        {
            this.logger.Error(message);
        }
    }
}
