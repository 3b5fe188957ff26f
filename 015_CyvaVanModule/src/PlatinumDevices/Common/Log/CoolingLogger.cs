using System;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Extensions;
using CyvaVan.Common.Shared.Logger;

namespace CyvaVan.Module.PlatinumDevices.Common.Log
{
    /// <summary>
    /// Writes to the cooling log (the "ElmetecCooling" logger that the service's cooling preset
    /// sends to its own file), each line prefixed with the device or part it comes from.
    /// </summary>
    internal class CoolingLogger
    {
        private const string LoggerName = "ElmetecCooling";

        private readonly ILog log;

        private readonly string source;

        public CoolingLogger(string source)
        {
            this.source = source;
            log = this.CreateLoggerByName(LoggerName);
        }

        public CoolingLogger(DeviceInstance deviceInstance)
            : this(string.Format("{0}:{1} {2}", deviceInstance.DeviceTypeInfo.Vid, deviceInstance.DeviceTypeInfo.Pid, deviceInstance.SerialNumber))
        {
        }

        public void Info(string message, params object[] args)
        {
            log.Info(Prefix(args.Length > 0 ? string.Format(message, args) : message));
        }

        public void Error(string message)
        {
            log.Error(Prefix(message));
        }

        public void Error(Exception exception)
        {
            log.Error(Prefix(exception.ToString()));
        }

        private string Prefix(string message)
        {
            return string.Format("[{0}] {1}", source, message);
        }
    }
}
