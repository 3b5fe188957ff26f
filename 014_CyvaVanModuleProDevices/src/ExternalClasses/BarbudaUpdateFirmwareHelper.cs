/*
 * Drives an interactive console firmware update for Barbuda devices. Update first offers to flash
 * any bootloaders already present, then lists the connected devices, lets the user pick some, asks
 * for one firmware file and updates each pick in turn. Each device update switches the device into
 * bootloader mode, polls every 100 ms until a bootloader appears, flashes the first enumerated
 * bootloader and polls again until it disappears. One BarbudaDevicesProvider serves both device
 * and bootloader enumeration.
 */
namespace CyvaVan.Module.ProDevices.ExternalClasses
{
    using Barbuda;
    using Common;
    using global::FirmwareUpdateLib.Barbuda;
    using global::FirmwareUpdateLib.FirmwareUpdate;
    using HidSharp;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    public class BarbudaUpdateFirmwareHelper
    {
        /// <summary>
        /// Built with null for both the communicator and the settings monitor.
        /// </summary>
        private readonly BarbudaDevicesProvider enumerator = new BarbudaDevicesProvider(new BarbudaDeviceFactory(null), null);

        public void Update()
        {
            Console.WriteLine("Update started...");
            Console.WriteLine();
            if (this.enumerator.EnumerateBootloaders().Count() > 0)
            {
                Console.WriteLine("Run firmware update to all bootloaders? Yes/No");
                // Only the answer yes, in any letter case, starts the bulk update; any other
                // answer skips it.
                if (Console.ReadLine().ToLower() == "yes")
                {
                    this.RunFirmwareUpdateForAllBootloaders();
                }
            }

            Console.WriteLine();
            // GetDevices throws InvalidOperationException when no Barbuda device is connected,
            // which ends Update before the path prompt.
            var devices = this.SelectDevices(this.GetDevices());
            // One path is asked for once and reused for every selected device.
            var path = GetFirmwarePath();
            foreach (var device in devices)
            {
                this.RunFirmwareUpdateForDevice(path, device);
            }
        }

        private void RunFirmwareUpdateForDevice(string path, IBarbudaDevice device)
        {
            Console.WriteLine("Updating device, {0}", this.GetDeviceInfo(device));

            Console.WriteLine("   Entering bootloader");
            device.EnterBootloader();
            Console.Write("   Waiting for bootloader to be enumerated ");
            // Polls every 100 ms, with no upper bound, until at least one bootloader is
            // enumerated.
            while (this.enumerator.EnumerateBootloaders().Count() == 0)
            {
                Console.Write(".");
                Task.Delay(100).Wait();
            }

            Console.WriteLine();

            // Flashes whichever bootloader is enumerated first.
            RunFirmwareUpdate(path);

            Console.Write("   Waiting for bootloader device to be removed ");
            // Waiting for the bootloader to disappear means the next device's wait loop starts
            // from zero bootloaders.
            while (this.enumerator.EnumerateBootloaders().Count() != 0)
            {
                Console.Write(".");
                Task.Delay(100).Wait();
            }

            Console.WriteLine();
            Console.WriteLine("   Update completed!");
        }

        private void RunFirmwareUpdateForAllBootloaders()
        {
            var path = GetFirmwarePath();
            // Repeats until enumeration returns no bootloaders, each pass flashing the first one
            // with the same file.
            while (this.enumerator.EnumerateBootloaders().Count() > 0)
            {
                RunFirmwareUpdate(path);
            }
        }

        private static string GetFirmwarePath()
        {
            string path = string.Empty;
            // Re-prompts until the path names an existing file.
            do
            {
                Console.WriteLine("Enter firmware file path: ");
                path = Console.ReadLine();
            }
            while (!File.Exists(path));

            return path;
        }

        private void RunFirmwareUpdate(string path)
        {
            Console.WriteLine("   Starting fw update");
            // The bootloader is disposed after the update; a null Bootloader skips the update but
            // still prints Done.
            using (var bootloader = this.enumerator.OpenBootloaderDevice(this.enumerator.EnumerateBootloaders().First()))
            {
                if (bootloader.Bootloader != null)
                {
                    // Blocks until the update task completes; progress and errors go straight to
                    // the console.
                    bootloader.Bootloader.RunFirmwareUpdate(path, p => Console.WriteLine("   Progress {0}%", p), e => Console.WriteLine("   Error {0}", e)).GetAwaiter().GetResult();
                }
            }

            Console.WriteLine("   Done");
        }

        private List<IBarbudaDevice> GetDevices()
        {
            Console.WriteLine("Getting devices...");
            // An empty enumeration throws instead of returning an empty list.
            if (this.enumerator.GetDevices().Count() > 0)
            {
                var devices = new List<IBarbudaDevice>();
                foreach (var device in this.enumerator.GetDevices())
                {
                    devices.Add(device);
                }

                return devices;
            }

            throw new InvalidOperationException("No barbuda device");
        }

        private List<IBarbudaDevice> SelectDevices(List<IBarbudaDevice> devices)
        {
            Console.WriteLine("Select device(s):");
            Console.WriteLine();
            // The numbers shown are one-based and match the indexes parsed below.
            for (int i = 0; i != devices.Count; ++i)
            {
                Console.WriteLine("{0}. {1}", i + 1, this.GetDeviceInfo(devices[i]));
            }

            Console.WriteLine();
            Console.WriteLine("Write \"All\" or enumerate devices you need:");
            var input = Console.ReadLine().ToLower();
            // Any input containing all, in any letter case, selects every device, even when
            // numbers are given too.
            if (input.Contains("all"))
            {
                return devices;
            }

            // Input 1, 3-4 splits into 1, 3 and 4 and selects the first, third and fourth listed
            // devices; with three devices, non-numbers and out-of-range numbers such as 0 or 9 are
            // ignored, and a repeated number adds the device again.
            var strings = input.Split(new[] { ',', ' ', '.', '-' }, StringSplitOptions.RemoveEmptyEntries);
            var selected = new List<IBarbudaDevice>();
            foreach (var s in strings)
            {
                var index = 0;
                if (int.TryParse(s, out index))
                {
                    if (index > 0 && index - 1 < devices.Count)
                    {
                        selected.Add(devices[index - 1]);
                    }
                }
            }

            return selected;
        }

        private string GetDeviceInfo(IBarbudaDevice barbuda)
        {
            return string.Format("Serial: {0}, FW: {1}", barbuda.Serial, barbuda.FirmwareVersion);
        }
    }
}
