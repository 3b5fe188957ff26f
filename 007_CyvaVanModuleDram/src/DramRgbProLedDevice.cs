/*
 * Drives one DRAM LED controller over SMBus. A device-info read identifies the module. The class
 * then writes geometry, effect selectors and brightness, streams direct per-LED colors and timer
 * syncs, and flashes firmware through a bootloader mode. The Process*, sync, trigger and firmware
 * entry points, and CollectData, hold the per-device guard while they talk to the bus, and the
 * private helpers run inside that guard. Bus access is layered: single-byte commands with fixed
 * retry counts, then binary transfers framed by BinaryStart and checked against the controller's
 * checksum, then configuration blocks that are rewritten only when the controller's CRC32 differs.
 * CollectData re-reads device info now and then, and when it sees a bootloader PID it returns the
 * controller to application mode and applies the stored settings again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Diagnostics;
using System.Reactive.Subjects;

using CyvaVan.Module.Common;
using CyvaVan.Common.Shared;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.DevicesDefinitions.Dram;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Dram;
using CyvaVan.Common;
using CyvaVan.Module.Dram.RgbPro;
using CyvaVan.Module.Dram.Sync;

namespace CyvaVan.Module.Dram
{
    /// <summary>
    /// LED device for modules with this controller. Create must be used instead of the constructor,
    /// because LedType, the names and the device instance are only set after the first device-info
    /// read.
    /// </summary>
    internal class DramRgbProLedDevice : DramLedDeviceBase
    {
        /// <summary>
        /// Milliseconds to wait after a SwitchMode command before the controller is polled again.
        /// Both directions use it: argument 1 in SwitchToApplication and argument 0 when entering
        /// the bootloader for a firmware update.
        /// </summary>
        private const int delayAfterSwitchMode = 300;

        /// <summary>
        /// PIDs reported in the device-info block, one application and one bootloader value per LED
        /// type. Either value of a pair selects the LED type in Create. A bootloader PID seen in
        /// CollectData triggers a switch back to application mode. A firmware update only proceeds
        /// once the bootloader PID for the current LedType is reported.
        /// </summary>
        private const ushort FalcataApplicationPid = 0x101;
        private const ushort KopisApplicationPid = 0x201;
        private const ushort FalcataBootloaderPid = 0x100;
        private const ushort KopisBootloaderPid = 0x200;

        /// <summary>
        /// Attempt counts and millisecond pauses for single-byte commands. A SafeWriteCommand that
        /// never succeeds makes 15 attempts and waits about 15 × 10 = 150 ms in total.
        /// </summary>
        private const int writeRetries = 15;
        private const int writeDelay = 10;
        private const int readRetries = 15;
        private const int readDelay = 10;

        /// <summary>
        /// blockRetries limits two things: whole SafeReadBinaryData attempts, and the
        /// WriteApplication confirmation rounds for each firmware block.
        /// </summary>
        private const int delayAfterBlockError = 100;
        private const int blockRetries = 3;

        /// <summary>
        /// Pauses in milliseconds before reading back the result of WriteApplication and of
        /// CalculateAppStorageCrc.
        /// </summary>
        private const int delayAfterWriteApplication = 150;
        private const int delayAfterGetAppChecksum = 100;

        /// <summary>
        /// Board chipset info. CheckSmbSpeed derives the SMBus divider from it.
        /// </summary>
        private readonly MotherboardInfo chipset;
        /// <summary>
        /// Guard that serializes bus traffic for this device. Its name comes from the controller
        /// index and slot address in hex, e.g. controller 0, slot 0x58 gives "DRAM 00 58".
        /// </summary>
        private readonly OnlyDeviceGuardWrapper guardWrapper;

        /// <summary>
        /// Cached device info. Null forces CollectData to read it again, and SwitchToApplication
        /// clears it so the new mode is re-read.
        /// </summary>
        private DramRgbProDeviceInfo deviceInfo;
        /// <summary>
        /// Keeps its default value when the PID read in Create matches none of the known PIDs, or
        /// when the read fails.
        /// </summary>
        private DramLedType ledType;

        /// <summary>
        /// Settings last passed to UpdateSettings. The Process* methods fall back to them when
        /// called without an argument.
        /// </summary>
        private DramRgbProSettings dramRgbProSettings;
        /// <summary>
        /// frames counts ProcessDirect frames within the current wall-clock second, and second
        /// holds that second; both feed the once-per-second console line.
        /// </summary>
        private int frames = 0;

        /// <summary>
        /// Time of the last device-info refresh. CollectData refreshes once more than 20 seconds
        /// have passed, or at once while deviceInfo is null.
        /// </summary>
        private DateTime lastDeviceInfoRead = DateTime.Now;

        private int second = -1;

        /// <summary>
        /// Sequence byte sent at the start of each direct frame. It starts at 0xFF and afterwards
        /// becomes the previous frame's checksum plus one.
        /// </summary>
        private byte lastDirectCrc = 0xFF;

        /// <summary>
        /// Brightness last written to the controller. -1 means unknown; no byte equals it, so the
        /// first SetBrightness always writes.
        /// </summary>
        private int deviceBrightness = -1;

        private DramRgbProLedDevice(ICpuIdRemote sdk, int spdIndex, DramAddress address, byte orderIndex, byte addressOrder, byte slotsCount)
            : base(sdk, spdIndex, address, orderIndex, addressOrder, slotsCount)
        {
            // The chipset must be known before any CheckSmbSpeed call, and Create issues one right
            // after construction through GetDeviceInfo.
            this.chipset = MotherboardChipsetHelper.GetChipset(this.sdk);
            this.guardWrapper = new OnlyDeviceGuardWrapper(string.Format("DRAM {0:X2} {1:X2}", this.address.ControllerIndex, this.address.SlotAddress));
        }

        /// <summary>
        /// Create DRAM RGB PRO device.
        /// </summary>
        /// <param name="sdk">Proxy for CpuId.dll from distributive/.</param>
        /// <param name="spdIndex">SPD index on current motherboard. Cannot be less then zero.</param>
        /// <param name="address">Address and seven bit PEC code.</param>
        /// <param name="orderIndex">Device order index. LED device from one KIT has two addresses (modules: red modules have equal addresses and green modules have equal addresses too). By using order index LED device can be divided on two devices.</param>
        /// <param name="slotsCount">Slots count on motherboard.</param>
        public static async Task<DramRgbProLedDevice> Create(ICpuIdRemote sdk, int spdIndex, DramAddress address, byte orderIndex, byte addressOrder, byte slotsCount)
        {
            // The device info is read once here only to classify the module by PID. The instance
            // does not keep it, so CollectData reads it again on its first run.
            DramRgbProLedDevice res = new DramRgbProLedDevice(sdk, spdIndex, address, orderIndex, addressOrder, slotsCount);
            DramRgbProDeviceInfo deviceInfo = await res.GetDeviceInfo();
            if (deviceInfo?.PID == FalcataApplicationPid || deviceInfo?.PID == FalcataBootloaderPid)
            {
                res.ledType = DramLedType.Falcata;
            }
            else if (deviceInfo?.PID == KopisApplicationPid || deviceInfo?.PID == KopisBootloaderPid)
            {
                res.ledType = DramLedType.Kopis;
            }

            // Name, part number and instance id all depend on ledType, so they must be set after
            // classification. An unknown PID passes the default LedType to these helpers.
            res.deviceName = DramNameHelper.GetDramName(res.ledType, string.Empty, string.Empty);
            res.partNumber = DramNameHelper.GetDramSerial(res.ledType, string.Empty);
            res.deviceInstance = new DeviceInstance("dramled", "1b1c", DramNameHelper.GetDramSerial(res.ledType, string.Empty), (int)res.OrderIndex);
            return res;
        }

        /// <summary>
        /// Set from outside. CollectData calls its Resume after this device has been switched out
        /// of bootloader mode.
        /// </summary>
        public DramRgbProSyncManager ProSyncManager { get; set; }

        /// <summary>
        /// DRAM LED type.
        /// </summary>
        public override DramLedType LedType
        {
            get
            {
                return this.ledType;
            }
        }

        #region Writable

        public void UpdateSettings(DramRgbProSettings settings)
        {
            this.dramRgbProSettings = settings;
        }

        /// <summary>
        /// Applies the geometry entry whose SlotIndex equals this device's OrderIndex. When no
        /// entry matches, SetGeometry receives null and does nothing.
        /// </summary>
        public async Task ProcessEffectGeometry(DramRgbProSettings _settings = null)
        {
            await this.guardWrapper.WaitAsync();
            try
            {
                var localSettings = _settings == null ? this.dramRgbProSettings : _settings;
                if (localSettings != null)
                {
                    await this.SetGeometry(localSettings.Geometries.FirstOrDefault(g => g.SlotIndex == this.OrderIndex), localSettings.EffectType);
                }
            }
            finally
            {
                this.guardWrapper.Release();
            }
        }

        public async Task ProcessEffectSettings(DramRgbProSettings _settings = null)
        {
            await this.guardWrapper.WaitAsync();
            try
            {
                var localSettings = _settings == null ? this.dramRgbProSettings : _settings;
                if (localSettings != null)
                {
                    // In Synchronization mode the controller gets a static effect with a single
                    // default color instead of the supplied settings. Passing Synchronization to
                    // LedSettings would leave its selector at default.
                    if (localSettings.EffectType != DramRgbProEffectType.Synchronization)
                    {
                        await this.LedSettings(localSettings);
                    }
                    else
                    {
                        await this.LedSettings(new DramRgbProSettings
                        {
                            ColorMode = DramRgbProColorMode.Static,
                            EffectType = DramRgbProEffectType.Static,
                            Colors = new RgbColor[] { new RgbColor() }
                        });
                    }
                }
            }
            finally
            {
                this.guardWrapper.Release();
            }
        }

        public async Task ProcessEffectBrightness(DramRgbProSettings _settings = null)
        {
            await this.guardWrapper.WaitAsync();
            try
            {
                var localSettings = _settings == null ? this.dramRgbProSettings : _settings;
                if (localSettings != null)
                {
                    // SetBrightness skips the bus entirely when the value equals the cached
                    // deviceBrightness.
                    await this.SetBrightness(localSettings.Brightness);
                }
            }
            finally
            {
                this.guardWrapper.Release();
            }
        }

        /// <summary>
        /// Payload layout: an Int64 tick value, then consecutive three-byte colors. The frame is
        /// sent only if the tick value is later than DateTime.Now.Ticks, so late frames are
        /// dropped. Brightness is forced to 100 first, which costs no bus traffic after the first
        /// time because of the cache.
        /// </summary>
        public async void ProcessDirect(byte[] bytes)
        {
            await this.guardWrapper.WaitAsync();
            try
            {
                await this.SetBrightness(100);
                var elapsed = BitConverter.ToInt64(bytes, 0);
                var offset = 0;
                offset += sizeof(Int64);
                if (elapsed > DateTime.Now.Ticks)
                {
                    var sw = Stopwatch.StartNew();
                    var second = DateTime.Now.Second;
                    if (this.second != second)
                    {
                        this.second = second;
                        Console.WriteLine($"===>> {this.GetType().Name} {this.orderIndex}: {this.frames}");
                        this.frames = 0;
                    }
                    ++this.frames;
                    var colors = this.Fill(bytes, offset);
                    var crc = new DramRgbProChecksum(0);
                    if (colors != null && colors.Length > 0)
                    {
                        // The start and end marker is 0x29 for fewer than 10 colors and 0x28
                        // otherwise. The frame is marker, previous sequence byte, four bytes per
                        // LED, marker, new checksum.
                        var header = colors.Length < 10;
                        var bData = new List<byte>();
                        bData.Add((header) ? (byte)0x29 : (byte)0x28);
                        bData.Add(this.lastDirectCrc);
                        foreach (var c in colors)
                        {
                            // Green is split into nibbles, each carried in the low bits of a byte
                            // ORed with 0xB0. Example: green 0x5A gives data1 0xBA and data2 0xB5,
                            // sent as 0xBA, red, 0xB5, blue.
                            var data1 = (byte)(0xB0 | (c.Green & 0xF));
                            var data2 = (byte)(0xB0 | ((c.Green >> 4) & 0xF));
                            bData.Add(data1);
                            bData.Add(c.Red);
                            bData.Add(data2);
                            bData.Add(c.Blue);
                            crc.Add(data1);
                            crc.Add(c.Red);
                            crc.Add(data2);
                            crc.Add(c.Blue);
                        }
                        // The checksum covers only the per-LED bytes. It becomes the frame's
                        // trailing byte, and plus one it becomes the next frame's leading byte.
                        this.lastDirectCrc = crc.Get();
                        bData.Add((header) ? (byte)0x29 : (byte)0x28);
                        bData.Add(this.lastDirectCrc);
                        // Sent as one batch write with no retries, unlike the configuration paths.
                        this.WriteBatchCommand(bData);
                        // The increment wraps 0xFF to 0x1, so the sequence byte never becomes 0
                        // after the first frame.
                        this.lastDirectCrc = (byte)(this.lastDirectCrc == 0xFF ? 0x1 : this.lastDirectCrc + 1);
                    }
                }
            }
            finally
            {
                this.guardWrapper.Release();
            }
        }

        /// <summary>
        /// The low 32 bits of the elapsed value are uploaded as binary data as a coarse reference.
        /// TimeSync then sends only the 12-bit offset from that reference with
        /// SetEffectCurrentTime.
        /// </summary>
        public async Task StartSync(Func<long> getElapsed)
        {
            await this.guardWrapper.WaitAsync();
            try
            {
                var val = (int)(getElapsed() & 0xFFFFFFFF);
                await this.SafeWriteBinaryData(BitConverter.GetBytes(val));
                await this.TimeSync(DramRgbProCommand.SetEffectCurrentTime, getElapsed, val);
            }
            finally
            {
                this.guardWrapper.Release();
            }
        }

        /// <summary>
        /// Uses a coarse reference of 0, so the controller receives just the low 12 bits of the
        /// elapsed value.
        /// </summary>
        public async Task Sync(Func<long> getElapsed)
        {
            await this.guardWrapper.WaitAsync();
            try
            {
                await this.TimeSync(DramRgbProCommand.TimeSync, getElapsed);
            }
            finally
            {
                this.guardWrapper.Release();
            }
        }

        /// <summary>
        /// Update DRAM LED device firmware.
        /// </summary>
        /// <param name="filePath"> Path to the new firmware.</param>
        public async Task UpdateFirmware(string filePath, Action<DeviceCommunicationData> onProgress, Action<DeviceCommunicationData> onError)
        {
            await this.guardWrapper.WaitAsync();
            try
            {
                // Progress percentages are reported as one-byte payloads and a failure as an empty
                // payload, both tagged with this device's instance and LED type.
                await this.DoUpdate(filePath, p => onProgress(new DeviceCommunicationData(this.DeviceInstance, DramPathTokenParser.Instance.CreateToken(DramSensorType.FirmwareProgress, this.LedType), new byte[] { (byte)p })),
                    () => onError(new DeviceCommunicationData(this.DeviceInstance, DramPathTokenParser.Instance.CreateToken(DramSensorType.FirmwareError, this.LedType), new byte[0])));
            }
            finally
            {
                this.guardWrapper.Release();
            }
        }

        /// <summary>
        /// Uploads the effect data as a checked binary transfer and only then issues TriggerEffect
        /// with argument 0.
        /// </summary>
        internal async Task TriggerAction(byte[] data)
        {
            await this.guardWrapper.WaitAsync();
            try
            {
                await this.CheckSmbSpeed();
                await this.SafeWriteBinaryData(data);
                await this.SafeWriteCommand(DramRgbProCommand.TriggerEffect);
            }
            finally
            {
                this.guardWrapper.Release();
            }
        }

        /// <summary>
        /// Payload: an Int64 tick deadline, then a level byte at index 8. Triggers whose deadline
        /// has passed are dropped.
        /// </summary>
        internal async void TriggerVisualization(byte[] bytes)
        {
            await this.guardWrapper.WaitAsync();
            try
            {
                var elapsed = BitConverter.ToInt64(bytes, 0);
                if (elapsed > DateTime.Now.Ticks)
                {
                    var level = bytes[8];
                    await this.CheckSmbSpeed();
                    await this.SafeWriteCommand(DramRgbProCommand.TriggerEffect, level);
                }
            }
            finally
            {
                this.guardWrapper.Release();
            }
        }
        #endregion

        /// <summary>
        /// Base data is gathered before the guard is taken. Firmware and bootloader versions are
        /// only added on cycles that refresh device info, roughly every 20 seconds.
        /// </summary>
        protected override async Task<List<DeviceCommunicationData>> CollectData()
        {
            List<DeviceCommunicationData> retVal = await base.CollectData();
            bool switchedToApplication = false;

            await this.guardWrapper.WaitAsync();
            try
            {
                if (this.deviceInfo == null || (DateTime.Now - this.lastDeviceInfoRead).TotalSeconds > 20)
                {
                    var deviceInfo = await this.GetDeviceInfo();
                    this.deviceInfo = deviceInfo;
                    lastDeviceInfoRead = DateTime.Now;

                    if (this.deviceInfo != null)
                    {
                        if (this.deviceInfo.PID == FalcataBootloaderPid || this.deviceInfo.PID == KopisBootloaderPid)
                        {
                            // ContinueWith with an async lambda completes once the lambda reaches
                            // its first incomplete await. Awaiting it therefore does not wait for
                            // all three Process calls, each of which takes the guard itself.
                            await this.SwitchToApplication().ContinueWith(async t =>
                            {
                                await this.ProcessEffectGeometry();
                                await this.ProcessEffectSettings();
                                await this.ProcessEffectBrightness();
                            });
                            // On this path no version data is returned. SwitchToApplication
                            // cleared deviceInfo, so the next cycle re-reads it and then reports
                            // versions.
                            switchedToApplication = true;
                        }
                        else
                        {
                            retVal.Add(new DeviceCommunicationData(this.DeviceInstance, DramPathTokenParser.Instance.CreateToken(DramSensorType.FirmwareVersion, this.LedType), ByteDataSerializer.ConvertToBytes(this.deviceInfo.Application.ToString())));
                            retVal.Add(new DeviceCommunicationData(this.DeviceInstance, DramPathTokenParser.Instance.CreateToken(DramSensorType.BootloaderVersion, this.LedType), ByteDataSerializer.ConvertToBytes(this.deviceInfo.Bootloader.ToString())));
                        }
                    }
                }
            }
            finally
            {
                this.guardWrapper.Release();
            }

            // Called after the guard is released, so the sync manager can use this device without
            // waiting on this method.
            if (switchedToApplication && this.ProSyncManager != null)
            {
                await this.ProSyncManager.Resume(this);
            }

            return retVal;
        }

        /// <summary>
        /// Sends SwitchMode with argument 1, waits, polls status until OK or timeout, then restores
        /// the SMBus speed. The mode change may reset it.
        /// </summary>
        private async Task SwitchToApplication()
        {
            await this.SafeWriteCommand(DramRgbProCommand.SwitchMode, 1);
            await Task.Delay(delayAfterSwitchMode);
            await this.WaitStatus();

            await this.CheckSmbSpeed();
            deviceInfo = null;
        }

        /// <summary>
        /// Builds the lighting selector from settings. For Static, the LED count (from LedType) and
        /// the slot's ModeOption go into a StaticSelector. Other effects get an EffectSelector
        /// whose missing colors default, e.g. a one-element Colors gives Color2 = new RgbColor(). A
        /// missing geometry gives option 0.
        /// </summary>
        private async Task LedSettings(DramRgbProSettings settings)
        {
            if (settings == null)
            {
                return;
            }

            var sel = default(Selector);

            switch (settings.EffectType)
            {
                case DramRgbProEffectType.Static:
                    {
                        int ledCount = this.GetLedCount();
                        int option = 0;
                        if (settings.Geometries != null)
                        {
                            var geometry = settings.Geometries.FirstOrDefault(g => g.SlotIndex == this.OrderIndex);
                            if (geometry != null)
                            {
                                option = geometry.ModeOption;
                            }
                        }
                        sel = new StaticSelector(ledCount, option, settings.Colors);
                        break;
                    }

                case DramRgbProEffectType.Synchronization:
                    {
                        break;
                    }

                default:
                    {
                        var effectSelectorData = new EffectSelector
                        {
                            RandomSeed = settings.RandomSeed,
                            ColorMode = settings.ColorMode,
                            Direction = settings.Direction,
                            EffectType = settings.EffectType,
                            Speed = settings.Speed,
                            Color1 = (settings.Colors.Length > 0) ? settings.Colors[0] : new RgbColor(),
                            Color2 = (settings.Colors.Length > 1) ? settings.Colors[1] : new RgbColor(),
                            Option = (settings.Geometries?.FirstOrDefault(a => a.SlotIndex == this.OrderIndex)?.ModeOption).GetValueOrDefault()
                        };
                        sel = effectSelectorData;
                        break;
                    }
            }

            await this.SetSelector(sel);
        }

        /// <summary>
        /// Makes up to 11 attempts: the first, then 10 retries from the post-decrement test. The
        /// elapsed value is read again on each attempt so a retry sends a current time. Example:
        /// elapsed 0x12345 with coarse 0 gives fine 0x345.
        /// </summary>
        private async Task TimeSync(DramRgbProCommand command, Func<long> getElapsed, int coarse = 0x0)
        {
            await this.CheckSmbSpeed();
            bool success = true;
            int retries = 10;
            do
            {
                short fine = (short)((getElapsed() - coarse) & 0xFFF);
                if (!(success = await this.SetTimer((short)(fine), command)))
                {
                    await Task.Delay(writeDelay);
                }
            }
            while (!success && retries-- > 0);
        }


        #region General
        /// <summary>
        /// The timer's high byte is ORed into the command byte and the low byte is sent as data.
        /// Fine 0x345 therefore becomes command | 0x03 with data 0x45.
        /// </summary>
        private async Task<bool> SetTimer(short timer, DramRgbProCommand command)
        {
            await this.CheckSmbSpeed();
            var data = BitConverter.GetBytes(timer);
            return this.WriteSMBusWithoutRetries((byte)((byte)command | data[1]), data[0]);
        }

        /// <summary>
        /// Writes the divider only when the controller reports a different value. A failed read
        /// (null) also counts as different, so it writes.
        /// </summary>
        private async Task CheckSmbSpeed()
        {
            byte div = MotherboardChipsetHelper.GetDivider(this.chipset);
            var cSpeed = await this.SafeReadCommand(DramRgbProCommand.SetSMBSpeed);
            if (cSpeed != div)
            {
                await this.SafeWriteCommand(DramRgbProCommand.SetSMBSpeed, div);
                await Task.Delay(writeDelay);
            }
        }

        /// <summary>
        /// Uses the same green-nibble split as direct frames, spread over two commands. The second
        /// command's name indicates it also applies the color. This method takes no guard.
        /// </summary>
        public async Task SetDirectColor(RgbColor color)
        {
            await this.SafeWriteCommand((byte)((byte)DramRgbProCommand.SetStaticLedsRG | (color.Green & 0xf)), color.Red);
            await this.SafeWriteCommand((byte)((byte)DramRgbProCommand.SetStaticLedsGBAndFlush | ((color.Green >> 4) & 0xf)), color.Blue);
        }

        #region FirmwareUpdate
        async Task DoUpdate(string path, Action<int> onProgress, Action onError)
        {
            // The whole firmware image is loaded into memory before DramFwUpdate starts.
            using (FileStream fs = new FileStream(path, FileMode.Open))
            {
                // Load file
                byte[] data = new byte[fs.Length];
                fs.Read(data, 0, data.Length);

                await this.DramFwUpdate(data, onProgress, onError);
            }
        }

        /// <summary>
        /// Enters the bootloader, checks the test-byte echo and the PID, uploads the image block by
        /// block, then compares CRC32 values before switching back to application mode. Each
        /// failure calls onError once and returns false.
        /// </summary>
        async Task<bool> DramFwUpdate(byte[] data, Action<int> onProgress, Action onError)
        {
            int retries = 10;

            // Switch to bootloader and check identification
            int attempt;
            // Each attempt sends SwitchMode 0, writes 0xAA as the test byte and expects 0x55 back,
            // then requires the bootloader PID for the current LedType. The loop ends with attempt
            // == retries only if no attempt passed all checks.
            for (attempt = 0; attempt < retries; ++attempt)
            {
                if (!await this.SafeWriteCommand(DramRgbProCommand.SwitchMode, 0))
                    continue;

                await Task.Delay(delayAfterSwitchMode);
                await this.CheckSmbSpeed();

                if (!await this.SafeWriteCommand(DramRgbProCommand.GetTestByte, 0xAA))
                    continue;

                byte? result = await this.SafeReadCommand(DramRgbProCommand.GetTestByte);
                if (result == null || result.Value != 0x55)
                    continue;

                // Check device
                DramRgbProDeviceInfo deviceInfo = await this.GetDeviceInfo();
                if (deviceInfo != null && ((this.LedType == DramLedType.Falcata && deviceInfo.PID == FalcataBootloaderPid) ||
                                           (this.LedType == DramLedType.Kopis && deviceInfo.PID == KopisBootloaderPid)))
                {
                    break;
                }
            }

            if (attempt == retries)
            {
                onError();
                return false;
            }

            // Block size
            int blockSize = await this.GetStorageBlockSize();
            // The block size comes from the controller as a checksummed 4-byte value; -1 means it
            // could not be read.
            if (blockSize <= 0)
            {
                onError();
                return false;
            }

            // Block count
            int blockCount = (data.Length + blockSize - 1) / blockSize;
            // The controller reports its block count in one byte, so images needing more than 255
            // blocks are rejected. Example: 10000 bytes with 1024-byte blocks needs (10000 + 1023)
            // / 1024 = 10 blocks.
            int fwBlockCount = this.GetStorageBlockCount();
            if (fwBlockCount <= 0 || fwBlockCount < blockCount)
            {
                onError();
                return false;
            }

            // Write
            byte[] block = new byte[blockSize];
            // The block index is a byte because it is sent as the WriteApplication argument.
            for (byte i = 0; i < blockCount; ++i)
            {
                // Up to 10 attempts per block. An attempt ends early if the upload fails, and
                // succeeds once the status poll reports OK.
                int blockAttempt;
                for (blockAttempt = 0; blockAttempt < retries; ++blockAttempt)
                {
                    // Prepare block
                    byte[] dataBlock = data.Skip(i * blockSize).Take(blockSize).ToArray();
                    Buffer.BlockCopy(dataBlock, 0, block, 0, dataBlock.Length);
                    // The last block is padded with 0xFF up to the controller's block size.
                    for (int k = dataBlock.Length; k < blockSize; ++k)
                        block[k] = 0xFF;

                    if (!await this.SafeWriteBinaryData(block))
                        continue;

                    int j;
                    // WriteApplication takes the block index as its argument, and reading it back
                    // must return that index. Three mismatches abort the whole update at once
                    // rather than starting another block attempt.
                    for (j = 0; j < blockRetries; ++j)
                    {
                        await this.SafeWriteCommand(DramRgbProCommand.WriteApplication, i);
                        await Task.Delay(delayAfterWriteApplication);

                        byte? result = await this.SafeReadCommand(DramRgbProCommand.WriteApplication);
                        if (result == i)
                            break;
                    }

                    if (j == blockRetries)
                    {
                        onError();
                        return false;
                    }

                    // Wait status
                    if (await this.WaitStatus())
                        break;
                }

                if (blockAttempt == retries)
                {
                    onError();
                    return false;
                }

                // Progress is capped at 98 so 99 and 100 only follow a verified checksum. With 4
                // blocks the reports are 25, 50, 75, 98.
                onProgress(Math.Min(98, (i + 1) * 100 / blockCount));
            }

            // The CRC32 covers the unpadded image, and the controller is told the image length so
            // it covers the same bytes.
            if (await this.CheckAppChecksum(data, Crc32.Compute(data)))
            {
                onProgress(99);
                await this.SwitchToApplication();
                onProgress(100);

                return true;
            }

            onError();
            return false;
        }

        /// <summary>
        /// Sends the image length as binary data, asks the controller to compute its storage CRC,
        /// waits, then reads the 4-byte result. Up to 10 attempts.
        /// </summary>
        private async Task<bool> CheckAppChecksum(byte[] data, uint crc)
        {
            int retries = 10;
            for (int i = 0; i < retries; ++i)
            {
                if (!await this.SafeWriteBinaryData(BitConverter.GetBytes(data.Length)))
                    continue;

                if (!await this.SafeWriteCommand(DramRgbProCommand.CalculateAppStorageCrc, 0))
                    continue;

                await Task.Delay(delayAfterGetAppChecksum);

                uint? data2 = await this.SafeReadBinaryUWord();
                if (data2 != null && data2.Value == crc)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Status
        /// <summary>
        /// Reads status up to 101 times with 100 ms between reads, about 10 s. Returns true if the
        /// OK flag was seen, including on the last read, where i is still 0.
        /// </summary>
        private async Task<bool> WaitStatus()
        {
            int i = 100;
            while (true)
            {
                DramRgbProStatus? status = await this.GetStatus();
                if (status != null && status.Value.HasFlag(DramRgbProStatus.OK))
                    break;

                if (i-- <= 0)
                    break;

                await Task.Delay(100);
            }

            return i >= 0;
        }
        #endregion

        /// <summary>
        /// One ReadSMBus call, giving a byte count of 0 to 255, or -1 if the read fails.
        /// </summary>
        private int GetStorageBlockCount()
        {
            byte f;
            if (this.ReadSMBus((byte)DramRgbProCommand.GetStorageBlockCount, out f))
            {
                return f;
            }
            return -1;
        }

        /// <summary>
        /// The size is requested with a command and then read as a checksummed 4-byte binary value;
        /// -1 on either failure.
        /// </summary>
        private async Task<int> GetStorageBlockSize()
        {
            if (await this.SafeWriteCommand(DramRgbProCommand.GetStorageBlockSize, 0))
            {
                int? size = await this.SafeReadBinaryWord();

                if (size != null)
                {
                    return size.Value;
                }
            }
            return -1;
        }

        /// <summary>
        /// The 30-byte info block is fetched through the checksummed binary read, after the bus
        /// speed has been set.
        /// </summary>
        private async Task<DramRgbProDeviceInfo> GetDeviceInfo()
        {
            await CheckSmbSpeed();
            var presult = await this.SafeWriteCommand(DramRgbProCommand.GetDeviceInfo, 0x0);
            if (presult)
            {
                byte[] data = await this.SafeReadBinaryData(30);
                if (data != null)
                {
                    return new DramRgbProDeviceInfo(data);
                }
            }
            return null;
        }

        /// <summary>
        /// Single bus attempts with no retry. The Safe* methods below wrap them in retry loops.
        /// </summary>
        private bool WriteCommand(byte cmd, byte data = 0)
        {
            return this.WriteSMBusWithoutRetries(cmd, data);
        }

        private bool WriteBatchCommand(List<byte> data)
        {
            return this.WriteBatchSMBusWithoutRetries(data);
        }

        private bool WriteBlockData(DramRgbProCommand cmd, byte[] data)
        {
            return WriteBlockData(cmd, data, writeRetries, writeDelay);
        }

        /// <summary>
        /// Block writes get their retries from the SDK call itself, by default 15 attempts and 10
        /// ms.
        /// </summary>
        private bool WriteBlockData(DramRgbProCommand cmd, byte[] data, int retries, int delay)
        {
            return this.sdk.WriteSMBusWithRetries((int)this.address.ControllerIndex, this.address.SlotAddress, (byte)cmd, data, retries, delay);
        }

        private byte? ReadCommand(DramRgbProCommand cmd)
        {
            byte data = 0;

            if (this.ReadSMBusWithoutRetries((byte)cmd, out data))
            {
                return data;
            }

            return null;
        }

        private async Task<bool> SafeWriteCommand(DramRgbProCommand cmd, byte data = 0)
        {
            return await this.SafeWriteCommand((byte)cmd, data);
        }

        /// <summary>
        /// Returns true on the first successful write, otherwise false after 15 attempts 10 ms
        /// apart.
        /// </summary>
        private async Task<bool> SafeWriteCommand(byte cmd, byte data = 0)
        {
            for (int i = 0; i < writeRetries; ++i)
            {
                if (this.WriteCommand(cmd, data))
                {
                    return true;
                }

                await Task.Delay(writeDelay);
            }

            return false;
        }

        /// <summary>
        /// Retries up to 15 times 10 ms apart. Null means every read failed.
        /// </summary>
        private async Task<byte?> SafeReadCommand(DramRgbProCommand cmd)
        {
            for (int i = 0; i < readRetries; ++i)
            {
                var result = this.ReadCommand(cmd);
                if (result != null)
                {
                    return result.Value;
                }

                await Task.Delay(readDelay);
            }

            return null;
        }

        /// <summary>
        /// Each attempt opens a transfer with BinaryStart, writes the block, and compares a locally
        /// computed checksum with the controller's GetChecksum. A mismatch waits 100 ms and
        /// retries. A failed block write returns false at once.
        /// </summary>
        private async Task<bool> SafeWriteBinaryData(byte[] data)
        {
            for (int i = 0; i < writeRetries; ++i)
            {
                var checksum = new DramRgbProChecksum(0);
                if (await this.SafeWriteCommand(DramRgbProCommand.BinaryStart, 0))
                {
                    if (!this.WriteBlockData(DramRgbProCommand.SetBinaryData, data))
                    {
                        return false;
                    }

                    int dat;
                    for (dat = 0; dat < data.Length; ++dat)
                        checksum.Add(data[dat]);

                    if (dat == data.Length)
                    {
                        var verifyChecksum = await this.SafeReadCommand(DramRgbProCommand.GetChecksum);
                        if (verifyChecksum != null && checksum.Check(verifyChecksum.Value))
                        {
                            return true;
                        }
                        else
                        {
                            await Task.Delay(delayAfterBlockError);
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the block one byte at a time after BinaryStart, with up to 3 full attempts. A
        /// failed byte read restarts the attempt, and data is returned only when the controller
        /// checksum matches.
        /// </summary>
        private async Task<byte[]> SafeReadBinaryData(int length)
        {
            byte[] data = new byte[length];
            for (int i = 0; i < blockRetries; ++i)
            {
                var checksum = new DramRgbProChecksum(0);
                if (await this.SafeWriteCommand(DramRgbProCommand.BinaryStart, 0))
                {
                    int dat;
                    for (dat = 0; dat < length; ++dat)
                    {
                        byte? dataReaded = await this.SafeReadCommand(DramRgbProCommand.GetBinaryData);
                        if (dataReaded == null)
                        {
                            break;
                        }

                        data[dat] = dataReaded.Value;
                        checksum.Add(dataReaded.Value);
                    }

                    if (dat == length)
                    {
                        byte? verifyChecksum = await this.SafeReadCommand(DramRgbProCommand.GetChecksum);
                        if (verifyChecksum != null && checksum.Check(verifyChecksum.Value))
                        {
                            return data;
                        }
                        // Try again
                        else
                        {
                            await Task.Delay(delayAfterBlockError);
                        }
                    }
                }
            }

            return null;
        }

        private async Task<int?> SafeReadBinaryWord()
        {
            byte[] data = await this.SafeReadBinaryData(4);

            // BitConverter uses the machine's byte order for the four bytes.
            return data == null ? (int?)null : BitConverter.ToInt32(data, 0);
        }

        private async Task<uint?> SafeReadBinaryUWord()
        {
            byte[] data = await this.SafeReadBinaryData(4);

            return data == null ? (uint?)null : BitConverter.ToUInt32(data, 0);
        }

        /// <summary>
        /// Uploads the block, then commits it with WriteConfiguration for the given type. Returns
        /// true once the commit command is accepted, whatever WaitStatus reports.
        /// </summary>
        private async Task<bool> SafeWriteConfiguration(byte[] data, DramRgbProConfigurationType configType)
        {
            await this.CheckSmbSpeed();
            if (await this.SafeWriteBinaryData(data))
            {
                if (await this.SafeWriteCommand(DramRgbProCommand.WriteConfiguration, (byte)configType))
                {
                    await this.WaitStatus();

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Static effects need no geometry. In other cases the block is written only when the
        /// controller's stored CRC differs.
        /// </summary>
        private async Task SetGeometry(DramRgbProGeometrySettings geometry, DramRgbProEffectType effectType)
        {
            if (effectType != DramRgbProEffectType.Static && geometry != null)
            {
                if (!await this.CheckCrc(geometry.Geometry, DramRgbProConfigurationType.Geometry))
                {
                    await this.SafeWriteConfiguration(geometry.Geometry, DramRgbProConfigurationType.Geometry);
                }
            }
        }

        /// <summary>
        /// A static selector's data goes to the StaticEffectSelector block. The lighting selector
        /// then becomes a plain EffectSelector with EffectType Static so the controller plays that
        /// static block.
        /// </summary>
        private async Task SetSelector(Selector selector)
        {
            if (selector is StaticSelector)
            {
                if (await this.CheckCrc(selector.Data, DramRgbProConfigurationType.StaticEffectSelector)==false)
                {
                    await this.SafeWriteConfiguration(selector.Data, DramRgbProConfigurationType.StaticEffectSelector);
                }
                selector = new EffectSelector { EffectType = DramRgbProEffectType.Static };
            }

            if (await this.CheckCrc(selector.Data, DramRgbProConfigurationType.LightingSelector) == false)
            {
                await this.SafeWriteConfiguration(selector.Data, DramRgbProConfigurationType.LightingSelector);
            }
        }

        /// <summary>
        /// The cache is updated after the status wait even if that wait timed out, so the same
        /// value is not sent again.
        /// </summary>
        private async Task SetBrightness(byte brightness)
        {
            if (this.deviceBrightness != brightness)
            {
                await this.CheckSmbSpeed();
                await this.SafeWriteCommand(DramRgbProCommand.Brightness, brightness);
                await this.WaitStatus();
                this.deviceBrightness = brightness;
            }
        }

        /// <summary>
        /// Returns false whenever the controller CRC cannot be read, which makes the callers write
        /// the block.
        /// </summary>
        private async Task<bool> CheckCrc(byte[] data, DramRgbProConfigurationType config)
        {
            uint? controllerCRC = await this.CalculateConfigurationBlockCrc(config);
            if (controllerCRC != null)
            {
                uint calculatedCRC = Crc32.Compute(data);
                return calculatedCRC == controllerCRC.Value;
            }

            return false;
        }

        private async Task<uint?> CalculateConfigurationBlockCrc(DramRgbProConfigurationType config)
        {
            if (await this.SafeWriteCommand(DramRgbProCommand.CalculateConfigurationBlockCrc, (byte)config))
            {
                byte[] data = await this.SafeReadBinaryData(4);
                if (data != null)
                {
                    return BitConverter.ToUInt32(data, 0);
                }
            }

            return null;
        }

        private async Task<DramRgbProStatus?> GetStatus()
        {
            var dat = await this.SafeReadCommand(DramRgbProCommand.GetStatus);
            // The raw status byte is cast straight to the flags enum; a failed read gives null.
            return dat == null ? new DramRgbProStatus?() : (DramRgbProStatus)dat.Value;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// LED count used to build static selectors; an unknown type gives 0.
        /// </summary>
        private int GetLedCount()
        {
            if (this.LedType == DramLedType.Falcata)
            {
                return 10;
            }
            else if (this.LedType == DramLedType.Kopis)
            {
                return 12;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Groups the bytes after offset into threes, each passed to RgbColor in order, and ignores
        /// trailing bytes. Example: 8 + 31 bytes gives 10 colors with one byte unused. Returns null
        /// when fewer than three bytes remain.
        /// </summary>
        private RgbColor[] Fill(byte[] bytes, int offset)
        {
            var ledCount = (bytes.Length - offset) / 3;
            if (ledCount > 0)
            {
                var colors = new RgbColor[ledCount];
                for (int i = 0, k = 0; i < ledCount; ++i)
                {
                    colors[i] = new RgbColor(bytes[offset + k++], bytes[offset + k++], bytes[offset + k++]);
                }
                return colors;
            }
            else { return null; }
        }
        #endregion
    }
}
