/*
 * Contract for an opened bootloader: its identity strings, a firmware update that reports integer
 * progress and error text through callbacks, visitor reporting, and closing.
 */
using System;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Communication;

namespace CyvaVan.Module.ProDevices.Common
{
    internal interface IProBootloader : IDisposable
    {
        string Serial { get; }
        string DevicePath { get; }
        string BootloaderVersion { get; }
        Task RunFirmwareUpdate(string fileName, Action<int> onProgressChanged, Action<string> onError);
        void Accept(ISensorVisitor visitor);
        void Close();
    }
}
