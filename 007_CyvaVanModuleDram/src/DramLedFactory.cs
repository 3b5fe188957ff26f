/*
 * Finds LED-capable memory modules on the SMBus and builds one lighting device object for each.
 * GetDramLedDevices reads the slot layout from the CPU-ID SDK and probes each chipset controller
 * through EnumerateActiveAddresses, which uses the register helpers below. It then waits until the
 * SDK reports at least as many SPD modules as addresses found. Each address is paired with an SPD
 * index and a physical order before CreateLedDevice picks the device class from the probe result
 * and the module part number. When the SDK is null, no probing is done and an empty list is
 * returned.
 */
namespace CyvaVan.Module.Dram
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using CyvaVan.Module.Common;

    /// <summary>DRAM LED Factory.</summary>
    internal static class DramLedFactory
    {
        /// <summary>
        /// Return list of DRAM LED devices.
        /// </summary>
        public static async Task<List<DramLedDeviceBase>> GetDramLedDevices(MotherboardInfo chipset)
        {
            // Returned as it is, and so empty, when the SDK is null or no address yields a
            // recognised device.
            var devices = new List<DramLedDeviceBase>();

            // Verify CpuId Sdk
            if (CpuIdRemoteProvider.Sdk != null)
            {
                // Obtain Slots Config
                int numSlots = -1;
                int nbCha = -1;
                long flags = -1;
                int nbDimms = -1;
                // Each output starts at -1 and is filled by reference. Only numSlots is read
                // later, both for mapping bus order to physical order and as the slot count passed
                // to each device.
                CpuIdRemoteProvider.Sdk.GetMemorySlotsConfig(ref numSlots, ref nbCha, ref flags, ref nbDimms);

                // Get List of address                
                var addresses = MotherboardChipsetHelper.EnumerateControllers(chipset)
                                                        .SelectMany(c => EnumerateActiveAddresses(chipset, c))
                                                        .OrderBy(c => c.Order)
                                                        .ToList();

                // Wait for all devices to be available
                int spdModulesCount = 0;
                // Because of the post-decrement test, the module count is read at most four times,
                // and RefreshInformation runs after every short read. The method moves on even if
                // the count never reaches the number of addresses.
                int testsRemaining = 3;
                do
                {
                    spdModulesCount = CpuIdRemoteProvider.Sdk.GetNumberOfSPDModules();

                    if (spdModulesCount >= addresses.Count) 
                        break;

                    CpuIdRemoteProvider.Sdk.RefreshInformation();

                } while (testsRemaining-- > 0);

                // Update address order for RGB
                int spdIndex = 0;
                byte orderIndex = 0;
                // The lambda changes spdIndex, so it runs once per address in Order sequence when
                // OrderBy is enumerated by the foreach. spdIndex rises for every address, typed or
                // not, so a kept entry's SPD index is its position in the sorted list; for
                // example, the third address gets SPD index 2.
                var orderedAddress = addresses.Select(address => {
                                                        DramLedAddress info = null;
                                                        // Addresses of type None become null and are dropped
                                                        // by Where, but they still use up an SPD index.
                                                        if (address.Type != DramAddressLedType.None)
                                                        {
                                                            info = new DramLedAddress
                                                                    { 
                                                                        SpdIndex = spdIndex,
                                                                        OrderIndex = MotherboardChipsetHelper.GetAddressOrder(chipset, address.Order, numSlots),
                                                                        LedType = address.Type,
                                                                        Address = address
                                                                    };
                                                        }
                                                        spdIndex++;
                                                        return info;
                                                        })
                                              .Where(address => address != null)
                                              .OrderBy(address => address.OrderIndex);

                // Devices are created one after another in physical order. orderIndex is
                // post-incremented inside the call, so a kit that CreateLedDevice rejects still
                // consumes an order index.
                foreach (var address in orderedAddress)
                {

                    // Create device
                    var deviceType = await CreateLedDevice(CpuIdRemoteProvider.Sdk, address.SpdIndex, address.LedType, address.Address, orderIndex++, address.OrderIndex, (byte)numSlots);
                    // CreateLedDevice returns null for unrecognised kits; those are left out.
                    if (deviceType != null)
                    {
                        devices.Add(deviceType);
                    }
                }
            }

            return devices;
        }

        /// <summary>
        /// Enumerates the used bus slots addresses.
        /// </summary>
        private static List<DramAddress> EnumerateActiveAddresses(MotherboardInfo chipset, byte controller)
        {
            var addresses = new List<DramAddress>();

            // Probes bus addresses 88 through 95 (the upper bound is exclusive) in parallel. The
            // lock is needed because List<T> is not thread-safe. Completion order is not fixed,
            // which the caller corrects by sorting on Order.
            Parallel.For(88, 96, i =>
            {
                // When both SetDivider and CheckTestByte return true, the address is tagged RgbPro
                // and the plain read is skipped. Otherwise a successful read of register 161 tags
                // it RgbOrSingle, and an address that passes neither test is left out.
                if (SetDivider(chipset, controller, (byte)i) && CheckTestByte(controller, (byte)i))
                {
                    lock (addresses)
                    {
                        addresses.Add(new DramAddress(controller, (byte)i, DramAddressLedType.RgbPro));
                    }
                    return;
                }

                if (CheckActiveAddresses(controller, (byte)i))
                {
                    lock (addresses)
                    {
                        addresses.Add(new DramAddress(controller, (byte)i, DramAddressLedType.RgbOrSingle));
                    }
                }
            });

            return addresses;
        }

        // Set standard address using dummy read
        private static bool CheckActiveAddresses(byte controller, byte slotAddress)
        {
            byte data = 0;
            // Up to five read attempts of register 161 with no pause between them. The first
            // successful read marks the address as present, and the byte read is not used.
            int tries = 5;
            while (tries-- > 0)
            {
                if (CpuIdRemoteProvider.Sdk.ReadSMBus(controller, slotAddress, 161, ref data))
                    return true;
            }

            return false;
        }

        // Set the divider
        private static bool SetDivider(MotherboardInfo chipset, byte controller, byte slotAddress)
        {
            byte divider = (byte)MotherboardChipsetHelper.GetDivider(chipset);
            // Writes the chipset's divider to register 36 and reads it back, up to 21 times with
            // 10 ms sleeps between attempts, returning as soon as the value read matches.
            int tries = 20;
            byte read = 0;

            do
            {
                read = 0;
                CpuIdRemoteProvider.Sdk.WriteSMBus(controller, slotAddress, 36, (byte)divider);
                CpuIdRemoteProvider.Sdk.ReadSMBus(controller, slotAddress, 36, ref read);
                if (divider == read) 
                    return true;
                Thread.Sleep(10);
            } while (tries-- > 0);
            
            return true;
        }

        // Set the test byte
        private static bool CheckTestByte(byte controller, byte slotAddress)
        {
            // The test byte is the slot address itself, written to register 37, and register 69
            // must read back its bitwise complement. For example, at address 88 (0x58) the read
            // must be 0xA7. There are up to six attempts, 5 ms apart, and the write, the read and
            // the compare must all succeed within one attempt.
            byte test = (byte)slotAddress;
            byte read = 0;
            int tries = 5;

            do
            {
                if (CpuIdRemoteProvider.Sdk.WriteSMBus(controller, slotAddress, 37, (byte)test) &&
                    CpuIdRemoteProvider.Sdk.ReadSMBus(controller, slotAddress, 69, ref read) &&
                    (byte)~read == test) 
                    return true;

                Thread.Sleep(5);
            } while (tries-- > 0);
            return false;
        }

        // Create device according led type
        private static async Task<DramLedDeviceBase> CreateLedDevice(ICpuIdRemote sdk, int spdIndex, DramAddressLedType ledType, DramAddress address, byte orderIndex, byte addressOrder, byte slotsCount)
        {
            // RgbOrSingle addresses are told apart by the SPD part number at spdIndex. RgbPro
            // devices are built first and kept only when their own LedType is one of the two
            // accepted kinds. Every other outcome falls through to null, which the caller skips.
            switch (ledType)
            {
                case DramAddressLedType.RgbOrSingle:
                    {
                        var ledDeviceType = MotherboardChipsetHelper.GetLedType(CpuIdRemoteProvider.Sdk.GetSPDModulePartNumber(spdIndex));
                        if (ledDeviceType == CyvaVan.Common.DevicesDefinitions.Dram.DramLedType.Vengeance4RGB)
                        {
                            return new DramRgbLedDevice(sdk, spdIndex, address, orderIndex, addressOrder, slotsCount);
                        }
                        else if (ledDeviceType == CyvaVan.Common.DevicesDefinitions.Dram.DramLedType.Vengeance4LED)
                        {
                            return new DramSingleLedDevice(sdk, spdIndex, address, orderIndex, addressOrder, slotsCount);
                        }
                        break;
                    }
                case DramAddressLedType.RgbPro:
                    {
                        DramRgbProLedDevice rgbProDevice = await DramRgbProLedDevice.Create(sdk, spdIndex, address, orderIndex, addressOrder, slotsCount);
                        if (rgbProDevice.LedType == CyvaVan.Common.DevicesDefinitions.Dram.DramLedType.VengeanceRGBPRO || 
                            rgbProDevice.LedType == CyvaVan.Common.DevicesDefinitions.Dram.DramLedType.DominatorPlatinumRGB)
                        {
                            return rgbProDevice;
                        }
                        break;
                    }
            }

            return null;
        }

        /// <summary>DRAM led address information.</summary>
        private class DramLedAddress
        {
            /// <summary>Gets or sets the spd index.</summary>
            /// <value>The LED spd index.</value>
            public int SpdIndex { get; set; }

            /// <summary>Gets or sets the order index.</summary>
            /// <value>The LED physical order index.</value>
            public byte OrderIndex { get; set; }

            /// <summary>Gets or sets the LED type.</summary>
            /// <value>The LED type.</value>
            public DramAddressLedType LedType { get; set; }

            /// <summary>Gets or sets the bus address information.</summary>
            /// <value>The DRAM bus address.</value>
            public DramAddress Address { get; set; }
        }
    }
}
