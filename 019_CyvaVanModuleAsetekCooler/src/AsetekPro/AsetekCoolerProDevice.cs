/*
 * Drives a USB liquid cooler through a request/reply protocol in which each request starts with a
 * command byte and the reply echoes that command back. Accept polls readings through a fixed array
 * of pack functions and hands them to a visitor. ProcessControlData decodes client byte payloads
 * by token and routes them to setters. Most setters record the requested state in SettingsCache
 * before writing, and StoreToEEPROM consults that cache to decide whether a persist command is
 * needed. Device access is serialized by a named guard that is rebuilt whenever the index changes.
 * Firmware updates put the device into bootloader mode and report their outcome later through
 * Communicator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyvaVan.Common;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.Common;
using static CyvaVan.Common.DevicesDefinitions.Common.DeviceIdentity;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.AsetekCooler;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Extensions;
using CyvaVan.Common.Shared.Logger;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Module.AsetekCooler.AsetekPro.Settings;
using FirmwareUpdateLib.Asetek;
using SiUSBXpWrapper;
using SIUSBXpWrapper;

namespace CyvaVan.Module.AsetekCooler.AsetekPro
{
    [MatchDevice("1b1c", "0c13")]
    [MatchDevice("1b1c", "0c16")]
    [MatchDevice("1b1c", "0c12")]
    [MatchDevice("1b1c", "0c15")]
    public class AsetekCoolerProDevice : SI_DeviceNative
    {
        /// <summary>
        /// Shared by all instances; turns sensor and command enums into path tokens and parses
        /// tokens back into enums.
        /// </summary>
        private static AsetekCoolerProPathTokenParser tokenParser = AsetekCoolerProPathTokenParser.Instance;

        /// <summary>
        /// Static list shared across all instances; RunFirmwareUpdate removes the device from it
        /// when an update starts.
        /// </summary>
        public static readonly List<AsetekCoolerProDevice> CachedDevices = new List<AsetekCoolerProDevice>();

        public const byte MaxFanPwm = 100;

        /// <summary>
        /// Last value passed to SetDirectLightEnabled; null until the first such call.
        /// </summary>
        private bool? isDirectEnabled;

        /// <summary>
        /// Accept runs these producers in array order. Each takes the visitor's settings and yields
        /// payloads lazily, so device reads happen only while the result is enumerated.
        /// </summary>
        private readonly Func<IReadableSettings, IEnumerable<DeviceCommunicationData>>[] dataEnumerators;

        /// <summary>
        /// Derived from the product id in the constructor; bounds the fan loops in PackFanSpeed and
        /// SetAllFans100Percents.
        /// </summary>
        private readonly byte fanCount;

        private readonly ILog logger;

        /// <summary>
        /// Wall-clock second of the last direct-light frame. DateTime.Second only returns 0–59, so
        /// the starting value of -1 makes the first frame always begin a new count.
        /// </summary>
        private int second = -1;

        /// <summary>
        /// Direct-light frames handled since the second recorded above changed; printed and reset
        /// by HandleDirectLight.
        /// </summary>
        private int frames;

        /// <summary>
        /// Tracks whether the device has accepted external-temperature mode, so the enable command
        /// is not re-sent on every temperature update.
        /// </summary>
        private bool useExternalTemperature;

        /// <summary>
        /// Used by AquireGuard and ReleaseGuard. It is null until OnIndexChanged first runs, so
        /// those overrides depend on that call having happened.
        /// </summary>
        private CyvaVan.Common.OnlyDeviceGuardWrapper deviceGuard;

        private CyvaVan.Module.AsetekCooler.AsetekPro.Settings.SettingsCache settingsCache;

        public AsetekCoolerProDevice(string name, string vid, string pid, string serial, int index)
            : base(name, vid, pid, serial, index)
        {
            // Used only by HandleDirectLight to report exceptions.
            logger = this.CreateLogger<AsetekCoolerProDevice>();

            fanCount = CyvaVan.Common.DevicesDefinitions.Common.DeviceIdentity.Elmetec.GetAsetekProFanCount(pid);

            // This order fixes the order of readings in the visitor payload; the device name
            // always comes first.
            dataEnumerators = new Func<IReadableSettings, IEnumerable<DeviceCommunicationData>>[6]
            {
                PackFanSpeed,
                PackFirmwareVersion,
                PackLed,
                PackLedColor,
                PackLiquidTemperature,
                PackPumpSpeed
            };
        }

        /// <summary>
        /// A new instance is built on every read, with the identifier "Luid;Serial". For example,
        /// Luid 42 and serial "X1" give "42;X1". The identifier changes whenever ReadLUID or
        /// WriteLUID changes Luid.
        /// </summary>
        public DeviceInstance DeviceInstance => new DeviceInstance(base.Pid, base.Vid, string.Join(";", new string[2]
        {
            Luid.ToString(),
            base.Serial
        }));

        internal CyvaVan.Module.AsetekCooler.AsetekPro.Settings.SettingsCache SettingsCache
        {
            get
            {
                // Created on first access, so the cache starts empty until some setter or
                // StoreToEEPROM touches it.
                if (settingsCache == null)
                {
                    settingsCache = new CyvaVan.Module.AsetekCooler.AsetekPro.Settings.SettingsCache();
                }

                return settingsCache;
            }
        }

        /// <summary>
        /// Set by ReadLUID or WriteLUID and reset to 0 when a read fails. Several commands count a
        /// reply whose Luid equals this value as success.
        /// </summary>
        public ushort Luid { get; private set; }

        /// <summary>
        /// Assigned from outside; SendFirmwareUpdateData does nothing while it is null.
        /// </summary>
        public IAsetekCoolerProCommunicationProvider Communicator { get; set; }

        public Task Accept(ISensorVisitor visitor)
        {
            // Errors from the producers are collected so that one failing read does not stop the
            // others.
            List<Exception> list = new List<Exception>();
            List<DeviceCommunicationData> list2 = new List<DeviceCommunicationData>();
            // The device name needs no device request and sits outside the try, so it is always
            // part of the payload.
            list2.Add(new DeviceCommunicationData(DeviceInstance, tokenParser.CreateToken(AsetekCoolerProSensorType.DeviceName), ByteDataSerializer.ConvertToBytes(base.Name)));
            Func<IReadableSettings, IEnumerable<DeviceCommunicationData>>[] array = dataEnumerators;
            foreach (Func<IReadableSettings, IEnumerable<DeviceCommunicationData>> func in array)
            {
                try
                {
                    // The producers are iterators, so their device requests run while AddRange
                    // enumerates, inside this try. Exceptions from those reads are caught here.
                    list2.AddRange(func(visitor.Settings));
                }
                catch (Exception item)
                {
                    list.Add(item);
                }
            }

            // The visitor receives whatever succeeded before the collected errors are rethrown
            // together.
            visitor.Visit(list2.ToArray());
            if (list.Count > 0)
            {
                throw new AggregateException(list);
            }

            // All work above is synchronous, so an already-completed task is returned.
            return CompletedTask.Empty;
        }

        public bool ProcessControlData(DeviceCommunicationData communicationData, Action<string> sendMessageToClient)
        {
            // The token selects the command, and each case reads the payload at fixed offsets. A
            // payload shorter than a case expects throws instead of returning false.
            AsetekCoolerProCommandType enumValue = tokenParser.GetEnumValue<AsetekCoolerProCommandType>(communicationData.DevicePathToken);
            byte[] data = communicationData.Data;
            switch (enumValue)
            {
                case AsetekCoolerProCommandType.PumpModeSettings:
                    return SetPumpMode((AsetekCoolerProPumpMode)data[0]);
                case AsetekCoolerProCommandType.SetPwmFansMode:
                    // Layout: byte 0 is the fan index, bytes 1–7 the curve temperatures and bytes
                    // 8–14 the speeds. Take silently returns fewer bytes when the payload is
                    // short.
                    return SetFanCurve(data[0], data.Skip(1).Take(7).ToArray(), data.Skip(8).Take(7).ToArray());
                case AsetekCoolerProCommandType.SetFixedPercentFans:
                    return SetFanSpeedFixedPWM(data[0], data[1]);
                case AsetekCoolerProCommandType.SetFixedRpmFans:
                    // Byte 0 is the fan index; bytes 1–2 are the RPM, read in machine byte order
                    // by BitConverter.
                    return SetFanSpeedFixedRPM(data[0], BitConverter.ToUInt16(data, 1));
                case AsetekCoolerProCommandType.SetFanZeroRpmSetting:
                    return SetFanZeroRpmMode(data[0]);
                case AsetekCoolerProCommandType.SetLUID:
                    // Nothing is written here. The device's Luid is read and compared with the
                    // cached value.
                    return GetData(AsetekCoolerProCommand.GetLuid).Luid == Luid;
                case AsetekCoolerProCommandType.FanSafetyProfile:
                    // Bytes 0–3 are the four thresholds, bytes 4–10 the temperatures and bytes
                    // 11–17 the speeds.
                    return SetFanSafetyProfile(data[0], data[1], data[2], data[3], data.Skip(4).Take(7).ToArray(), data.Skip(11).Take(7).ToArray());
                case AsetekCoolerProCommandType.SetLedEffect:
                    {
                        // Byte 0 holds the colour count, followed by RGB triplets from byte 1. A
                        // count of 2 reads bytes 1–3 and 4–6, so the payload needs 1 + 3·count
                        // bytes.
                        RgbColor[] colors = new RgbColor[data[0]];
                        int colorIndex = 0;
                        for (int j = 1; colorIndex < colors.Length; colorIndex++, j += 3)
                        {
                            colors[colorIndex] = new RgbColor(data[j], data[j + 1], data[j + 2]);
                        }

                        return SetLedColorShift(colors);
                    }
                case AsetekCoolerProCommandType.SetTemperatureColors:
                    {
                        // Three floats sit at offsets 0, 4 and 8, and three colours at 12–14,
                        // 15–17 and 18–20, so 21 bytes are read.
                        float[] temperatures = new float[3];
                        RgbColor[] colors = new RgbColor[3];
                        int j = 0;
                        int offset = 0;
                        for (int colorOffset = 12; j < 3; j++, colorOffset += 3, offset += 4)
                        {
                            temperatures[j] = BitConverter.ToSingle(data, offset);
                            colors[j] = new RgbColor(data[colorOffset], data[colorOffset + 1], data[colorOffset + 2]);
                        }

                        return SetLedTempMode(temperatures, colors);
                    }
                case AsetekCoolerProCommandType.SetColorAlteringSpeed:
                    return SetLedBreathing(data[0]);
                case AsetekCoolerProCommandType.ApplyPulseColors:
                    // The && chain short-circuits. If turning direct lighting off fails, the mode
                    // flag (byte 0 read as a bool) is not sent and nothing is stored. The same
                    // pattern applies to the three cases below.
                    return SetDirectLightEnabled(false) && SetEnabled(AsetekCoolerProCommand.SetLedBreathing, BitConverter.ToBoolean(data, 0)) && StoreToEEPROM(sendMessageToClient);
                case AsetekCoolerProCommandType.ApplyColorPaletteSlots:
                    return SetDirectLightEnabled(false) && SetEnabled(AsetekCoolerProCommand.SetLedColorShift, BitConverter.ToBoolean(data, 0)) && StoreToEEPROM(sendMessageToClient);
                case AsetekCoolerProCommandType.ApplyVisibleColors:
                    return SetDirectLightEnabled(false) && SetEnabled(AsetekCoolerProCommand.SetLedStrobe, BitConverter.ToBoolean(data, 0)) && StoreToEEPROM(sendMessageToClient);
                case AsetekCoolerProCommandType.ApplyTemperatureColors:
                    return SetDirectLightEnabled(false) && SetEnabled(AsetekCoolerProCommand.SetLedTempMode, BitConverter.ToBoolean(data, 0)) && StoreToEEPROM(sendMessageToClient);
                case AsetekCoolerProCommandType.UpdateFirmware:
                    // The payload is decoded as a string and used as the firmware file path.
                    return RunFirmwareUpdate(ByteDataDeserializer.ConvertStringFromBytes(communicationData.Data));
                case AsetekCoolerProCommandType.StoreSettings:
                    // force skips the cache check, so a store command is always sent.
                    return StoreToEEPROM(sendMessageToClient, force: true);
                case AsetekCoolerProCommandType.DirectLight:
                    // The cache is switched to comparing mode before every direct-light frame;
                    // StoreToEEPROM switches it back to pre-caching after a successful store.
                    SettingsCache.SwitchToComparingMode();
                    return HandleDirectLight(data);
                default:
                    return false;
            }
        }

        protected bool StoreToEEPROM(Action<string> sendMessageToClient, bool force = false)
        {
            // Without force, the device round trip is skipped when the cache reports nothing to
            // persist.
            if (force || SettingsCache.IsShouldBeStored())
            {
                // Success means the reply's Luid equals the cached Luid. If the reply echoes a
                // different command, GetData throws and the client receives no message.
                bool stored = GetData(AsetekCoolerProCommand.StoreInEEPROM).Luid == Luid;
                // Whenever a store is attempted and a reply arrives, the client is told the
                // outcome.
                sendMessageToClient((!stored) ? "FailAsetekStore" : "SuccessAsetekStore");
                if (stored)
                {
                    Console.WriteLine("AsetekCoolerProDevice: Settings have been stored in EEPROM");
                    SettingsCache.SwitchToPreCachingMode();
                }

                return stored;
            }

            // Nothing needed storing; the client is not notified and true is returned.
            return true;
        }

        /// <summary>
        /// Turns LEDs on, loads a two-entry colour-shift palette holding the same colour twice,
        /// then turns on colour-shift mode. The results of all three writes are ignored.
        /// </summary>
        public void SetAllLeds(RgbColor color)
        {
            SetEnabled(AsetekCoolerProCommand.SetLedEnabled, enabled: true);
            SetLedColorShift(new RgbColor[2]
            {
                color,
                color
            });
            SetEnabled(AsetekCoolerProCommand.SetLedColorShift, enabled: true);
        }

        public void SetAllFans100Percents()
        {
            // Each fan from 0 to fanCount-1 is set to a fixed PWM of 100; the write results are
            // ignored.
            for (byte b = 0; b < fanCount; b++)
            {
                SetFanSpeedFixedPWM(b, 100);
            }

            SetPumpMode(AsetekCoolerProPumpMode.Performance);
        }

        /// <summary>
        /// retry is the number of attempts.
        /// </summary>
        public bool ReadLUID(int retry = 10)
        {
            while (retry-- > 0)
            {
                try
                {
                    AsetekCoolerProInputBuffer asetekCoolerProInputBuffer = WriteAndReadWithRestart(new byte[1]
                    {
                        161
                    }, (byte[] d) => new AsetekCoolerProInputBuffer(d));

                    // A reply echoing a different command neither updates Luid nor ends the loop,
                    // so another attempt follows.
                    if (asetekCoolerProInputBuffer.Command == AsetekCoolerProCommand.GetLuid)
                    {
                        Luid = asetekCoolerProInputBuffer.Luid;
                        break;
                    }
                }
                catch (USBDeviceReadException)
                {
                    Luid = 0;
                    return false;
                }
                catch (Exception)
                {
                    // Other errors clear Luid and the loop tries again.
                    Luid = 0;
                }
            }

            // The result depends on the attempts left after the loop. Success on the first of 10
            // attempts leaves 9, giving true; ten failures leave -1, giving false.
            return retry > 0;
        }

        public bool IsLuidValid()
        {
            // 0 is what failed reads leave behind; 65535, the ushort maximum, is rejected as well.
            return Luid != 0 && Luid != 65535;
        }

        public bool WriteLUID(ushort luid, int retry = 30)
        {
            // The request is built once and resent on each attempt.
            AsetekCoolerProOutputBuffer asetekCoolerProOutputBuffer = new AsetekCoolerProOutputBuffer(AsetekCoolerProCommand.SetLuid);
            asetekCoolerProOutputBuffer.Add(luid);
            while (retry-- > 0)
            {
                try
                {
                    AsetekCoolerProInputBuffer asetekCoolerProInputBuffer = WriteAndReadWithRestart(asetekCoolerProOutputBuffer.Data, (byte[] d) => new AsetekCoolerProInputBuffer(d));
                    // Success requires the reply to echo both the SetLuid command and the
                    // requested value.
                    if (asetekCoolerProInputBuffer.Command == AsetekCoolerProCommand.SetLuid && asetekCoolerProInputBuffer.Luid == luid)
                    {
                        Luid = luid;
                        break;
                    }
                }
                catch (Exception)
                {
                    // Any failure clears Luid until a later attempt succeeds.
                    Luid = 0;
                }
            }

            return retry > 0;
        }

        protected override void OnIndexChanged()
        {
            base.OnIndexChanged();

            // The old guard is waited on before it is disposed, so the swap does not go ahead
            // until that guard can be acquired.
            deviceGuard?.Wait();
            deviceGuard?.Dispose();

            // The name combines vid, pid and index, so two devices with the same ids but different
            // indexes get separate guards.
            deviceGuard = new OnlyDeviceGuardWrapper($"vid{Vid}pid{Pid}index{Index}");
        }

        protected override void AquireGuard()
        {
            // Requires deviceGuard to exist, that is, OnIndexChanged must have run at least once.
            deviceGuard.Wait();
        }

        protected override void ReleaseGuard()
        {
            deviceGuard.Release();
        }

        private IEnumerable<DeviceCommunicationData> PackPumpSpeed(IReadableSettings settings)
        {
            yield return new DeviceCommunicationData(DeviceInstance, tokenParser.CreateToken(AsetekCoolerProSensorType.PumpRpm), BitConverter.GetBytes(GetPumpSpeed()));
        }

        private IEnumerable<DeviceCommunicationData> PackFanSpeed(IReadableSettings settings)
        {
            // Each fan is a separate device request, and each reading's token carries the fan
            // number cast to AsetekCoolerProFanNumber.
            for (byte fanNumber = 0; fanNumber < fanCount; fanNumber++)
            {
                yield return new DeviceCommunicationData(DeviceInstance, tokenParser.CreateToken(AsetekCoolerProSensorType.FanRpm, (AsetekCoolerProFanNumber)fanNumber), BitConverter.GetBytes(GetFanSpeed(fanNumber)));
            }
        }

        private IEnumerable<DeviceCommunicationData> PackLed(IReadableSettings settings)
        {
            yield return new DeviceCommunicationData(DeviceInstance, tokenParser.CreateToken(AsetekCoolerProSensorType.Led), BitConverter.GetBytes(GetLedEnabled()));
        }

        private IEnumerable<DeviceCommunicationData> PackLedColor(IReadableSettings settings)
        {
            // The LED colour is not read from the device. It is computed by
            // GetColorByExternalTemperature and is RgbColor.Empty when no matching group setting
            // exists.
            yield return new DeviceCommunicationData(DeviceInstance, tokenParser.CreateToken(AsetekCoolerProSensorType.LedColor), GetColorByExternalTemperature(settings).ToByteArray());
        }

        private IEnumerable<DeviceCommunicationData> PackLiquidTemperature(IReadableSettings settings)
        {
            yield return new DeviceCommunicationData(DeviceInstance, tokenParser.CreateToken(AsetekCoolerProSensorType.Temperature), BitConverter.GetBytes(GetLiquidTemperature()));
        }

        private IEnumerable<DeviceCommunicationData> PackFirmwareVersion(IReadableSettings settings)
        {
            // The firmware read also re-enables restarts; see GetFirmwareVersion.
            yield return new DeviceCommunicationData(DeviceInstance, tokenParser.CreateToken(AsetekCoolerProSensorType.FirmwareVersion), GetFirmwareVersion());
        }

        private AsetekCoolerProInputBuffer GetData(byte[] data)
        {
            // Raw request: the reply is wrapped without checking which command it echoes.
            return new AsetekCoolerProInputBuffer(WriteAndReadWithRestart(data));
        }

        private AsetekCoolerProInputBuffer GetData(AsetekCoolerProCommand command)
        {
            AsetekCoolerProInputBuffer data = GetData(new byte[1]
            {
                (byte)command
            });
            // The reply must echo the requested command. A mismatch throws so that a value is
            // never taken from the wrong reply.
            if (command != data.Command)
            {
                throw new Exception($"Device returned wrong command (0x{(byte)data.Command:X2}) {data.Command}.");
            }

            return data;
        }

        private AsetekCoolerProInputBuffer GetData(AsetekCoolerProOutputBuffer buffer)
        {
            AsetekCoolerProInputBuffer data = GetData(buffer.Data);
            if (buffer.Command != data.Command)
            {
                throw new Exception($"Device returned wrong command (0x{(byte)data.Command:X2}) {data.Command}.");
            }

            return data;
        }

        private bool Write(AsetekCoolerProOutputBuffer buffer)
        {
            // Only the echoed command is checked, and a mismatch returns false instead of
            // throwing; the rest of the reply is not inspected.
            AsetekCoolerProInputBuffer ret = WriteAndReadWithRestart(buffer.Data, (byte[] data) => new AsetekCoolerProInputBuffer(data));
            return ret.Command == buffer.Command;
        }

        private bool SetEnabled(AsetekCoolerProCommand command, bool enabled)
        {
            // Every call, including the UseExternalTemperature toggle, records the command as the
            // LED mode and the flag as LED enabled in the cache before writing.
            SettingsCache.LedSettings.LedMode = command;
            SettingsCache.LedSettings.Enabled = enabled;
            AsetekCoolerProOutputBuffer asetekCoolerProOutputBuffer = new AsetekCoolerProOutputBuffer(command);
            asetekCoolerProOutputBuffer.Add(enabled);
            return Write(asetekCoolerProOutputBuffer);
        }

        private bool SetPumpMode(AsetekCoolerProPumpMode mode)
        {
            // The cache is updated before the write, so it holds the requested mode even when the
            // write fails; the other setters follow the same order.
            SettingsCache.CoolingSettings.PumpMode = mode;
            AsetekCoolerProOutputBuffer asetekCoolerProOutputBuffer = new AsetekCoolerProOutputBuffer(AsetekCoolerProCommand.SetPumpMode);
            asetekCoolerProOutputBuffer.Add(mode);
            return Write(asetekCoolerProOutputBuffer);
        }

        private ushort GetPumpSpeed()
        {
            // The pump RPM is a UInt16 at reply offset 3.
            return GetData(AsetekCoolerProCommand.GetPumpSpeed).GetUInt16(3);
        }

        private bool SetFanCurve(byte fanIndex, byte[] temperature, byte[] speed)
        {
            // The curve, fixed-PWM, fixed-RPM and zero-RPM settings all go into the same
            // FanSettings collection through AddOrUpdate.
            SettingsCache.CoolingSettings.FanSettings.AddOrUpdate(new CyvaVan.Module.AsetekCooler.AsetekPro.Settings.AsetekCoolerProFanSettings(fanIndex, temperature, speed));
            AsetekCoolerProOutputBuffer asetekCoolerProOutputBuffer = new AsetekCoolerProOutputBuffer(AsetekCoolerProCommand.SetFanCurve);
            asetekCoolerProOutputBuffer.Add(fanIndex);
            asetekCoolerProOutputBuffer.Add(temperature);
            asetekCoolerProOutputBuffer.Add(speed);
            return Write(asetekCoolerProOutputBuffer);
        }

        private bool SetFanSafetyProfile(byte tMax, byte tRampStart, byte tActivate, byte tDeactivate, byte[] temperature, byte[] speed)
        {
            SettingsCache.CoolingSettings.FanSafetyProfile = new CyvaVan.Module.AsetekCooler.AsetekPro.Settings.AsetekCoolerProFanSafetyProfileSettings(tMax, tRampStart, tActivate, tDeactivate, temperature, speed);
            bool result = false;
            AsetekCoolerProOutputBuffer asetekCoolerProOutputBuffer = new AsetekCoolerProOutputBuffer(AsetekCoolerProCommand.SetFanSafetyProfile);
            asetekCoolerProOutputBuffer.Add(tMax);
            asetekCoolerProOutputBuffer.Add(tRampStart);
            asetekCoolerProOutputBuffer.Add(tActivate);
            asetekCoolerProOutputBuffer.Add(tDeactivate);
            // Wire layout: the four thresholds, speed[0] once, then temperature/speed pairs. Seven
            // temperatures give 4 + 1 + 14 = 19 bytes, and speed needs at least as many entries as
            // temperature.
            asetekCoolerProOutputBuffer.Add(speed[0]);
            for (int i = 0; i < temperature.Length; i++)
            {
                asetekCoolerProOutputBuffer.Add(temperature[i]);
                asetekCoolerProOutputBuffer.Add(speed[i]);
            }

            // The current profile is read back, and its reply from byte 3 onward is compared with
            // the outgoing data from byte 1 onward; a write happens only when they differ.
            AsetekCoolerProInputBuffer data = GetData(AsetekCoolerProCommand.GetFanSafetyProfile);
            if (!data.Data.Skip(3).SequenceEqual(asetekCoolerProOutputBuffer.Data.Skip(1)))
            {
                // The CRC16 value from CRC.CRC16 is appended only when a write will follow.
                asetekCoolerProOutputBuffer.Add(CRC.CRC16(asetekCoolerProOutputBuffer.Data, 1));
                result = Write(asetekCoolerProOutputBuffer);
            }

            // Returns false both when the write fails and when no write was sent because the
            // device already held this profile.
            return result;
        }

        private ushort GetFanSpeed(byte fanIndex)
        {
            AsetekCoolerProOutputBuffer buffer = new AsetekCoolerProOutputBuffer(AsetekCoolerProCommand.GetFanSpeed);
            buffer.Add(fanIndex);
            // Fan RPM is read at reply offset 4, one byte later than the pump speed.
            return GetData(buffer).GetUInt16(4);
        }

        private bool SetFanSpeedFixedPWM(byte fanIndex, byte pwm)
        {
            SettingsCache.CoolingSettings.FanSettings.AddOrUpdate(new CyvaVan.Module.AsetekCooler.AsetekPro.Settings.AsetekCoolerProFanFixedPWMSettings(fanIndex, pwm));
            AsetekCoolerProOutputBuffer asetekCoolerProOutputBuffer = new AsetekCoolerProOutputBuffer(AsetekCoolerProCommand.SetFanSpeedPWM);
            asetekCoolerProOutputBuffer.Add(fanIndex);
            asetekCoolerProOutputBuffer.Add(pwm);
            return Write(asetekCoolerProOutputBuffer);
        }

        private bool SetFanSpeedFixedRPM(byte fanIndex, ushort rpm)
        {
            SettingsCache.CoolingSettings.FanSettings.AddOrUpdate(new CyvaVan.Module.AsetekCooler.AsetekPro.Settings.AsetekCoolerProFanFixedRPMSettings(fanIndex, rpm));
            AsetekCoolerProOutputBuffer asetekCoolerProOutputBuffer = new AsetekCoolerProOutputBuffer(AsetekCoolerProCommand.SetFanSpeedRPM);
            asetekCoolerProOutputBuffer.Add(fanIndex);
            asetekCoolerProOutputBuffer.Add(rpm);
            return Write(asetekCoolerProOutputBuffer);
        }

        private bool SetFanZeroRpmMode(byte fanIndex)
        {
            SettingsCache.CoolingSettings.FanSettings.AddOrUpdate(new CyvaVan.Module.AsetekCooler.AsetekPro.Settings.AsetekCoolerProFanZeroRpmSettings(fanIndex));
            AsetekCoolerProOutputBuffer asetekCoolerProOutputBuffer = new AsetekCoolerProOutputBuffer(AsetekCoolerProCommand.SetFanZeroRPMMode);
            asetekCoolerProOutputBuffer.Add(fanIndex);
            return Write(asetekCoolerProOutputBuffer);
        }

        private bool SetLedBreathing(byte period)
        {
            SettingsCache.LedSettings.Period = period;
            AsetekCoolerProOutputBuffer asetekCoolerProOutputBuffer = new AsetekCoolerProOutputBuffer(AsetekCoolerProCommand.SetLedBreathingSettings);
            asetekCoolerProOutputBuffer.Add(period);
            return Write(asetekCoolerProOutputBuffer);
        }

        private bool SetLedColorShift(RgbColor[] settings)
        {
            SettingsCache.LedSettings.AddColors(settings);
            AsetekCoolerProOutputBuffer buffer = new AsetekCoolerProOutputBuffer(AsetekCoolerProCommand.SetLedColorShiftSettings);
            // One count byte comes first, then three bytes per colour; two colours make 7 bytes.
            // The byte cast wraps for more than 255 colours.
            buffer.Add((byte)settings.Length);
            Array.ForEach(settings, delegate (RgbColor item)
            {
                buffer.Add(item.ToByteArray());
            });
            return Write(buffer);
        }

        private bool SetLedTempMode(float[] temp, RgbColor[] intensity)
        {
            // If the two arrays differ in length, false is returned with no cache change and no
            // write.
            bool result = temp.Length == intensity.Length;
            if (result)
            {
                SettingsCache.LedSettings.TempSettings = new CyvaVan.Module.AsetekCooler.AsetekPro.Settings.AsetekCoolerProLedTempSettings(temp, intensity);
                AsetekCoolerProOutputBuffer buffer = new AsetekCoolerProOutputBuffer(AsetekCoolerProCommand.SetLedTempModeSettings);
                // All temperatures go first, then all colours, rather than alternating.
                Array.ForEach(temp, delegate (float item)
                {
                    buffer.Add(item);
                });
                Array.ForEach(intensity, delegate (RgbColor item)
                {
                    buffer.Add(item.ToByteArray());
                });
                result = Write(buffer);
            }

            return result;
        }

        private bool SetDirectLightEnabled(bool value)
        {
            // Recorded before the write, whatever its outcome.
            isDirectEnabled = value;
            AsetekCoolerProOutputBuffer asetekCoolerProOutputBuffer = new AsetekCoolerProOutputBuffer(AsetekCoolerProCommand.SetLedCUEMode);
            asetekCoolerProOutputBuffer.Add(value);
            return Write(asetekCoolerProOutputBuffer);
        }

        private bool SetDirectLight(byte red, byte green, byte blue)
        {
            AsetekCoolerProOutputBuffer asetekCoolerProOutputBuffer = new AsetekCoolerProOutputBuffer(AsetekCoolerProCommand.SetLedCUEModeData);
            asetekCoolerProOutputBuffer.Add(red);
            asetekCoolerProOutputBuffer.Add(green);
            asetekCoolerProOutputBuffer.Add(blue);
            return Write(asetekCoolerProOutputBuffer);
        }

        private bool GetLedEnabled()
        {
            return GetData(AsetekCoolerProCommand.GetLedEnabled).GetBoolean(3);
        }

        private void SetExternalTemperature(IReadableSettings settings)
        {
            // Decides the temperature source from the group settings of this device's "Fan"
            // sensor.
            IGroupsService groupsService = GroupsServiceProvider.Instance.GroupsService;
            SensorInstance sensor = new SensorInstance
            {
                ParentDevice = DeviceInstance,
                OriginalName = "Fan"
            };
            GroupSetting groupSetting = groupsService.GetGroupSetting(sensor);
            // External mode is turned off when there is no group, when the group's temperature
            // sensor belongs to this device, or when the group's instance is not this sensor.
            if (groupSetting == null || groupSetting.Temp.ParentDevice == DeviceInstance || groupSetting.Instance != sensor)
            {
                SetExternalTemperature(enabled: false, 0.0);
            }
            else
            {
                double groupTemperature = groupsService.GetGroupTemperature(groupSetting.Temp);
                SetExternalTemperature(enabled: true, groupTemperature);
            }
        }

        public void SetExternalTemperature(bool enabled, double temperature)
        {
            if (enabled)
            {
                // The enable command is sent only when the mode is not already active. If it
                // fails, no temperature is sent.
                if (!useExternalTemperature)
                {
                    useExternalTemperature = SetEnabled(AsetekCoolerProCommand.UseExternalTemperature, enabled: true);
                }

                if (useExternalTemperature)
                {
                    AsetekCoolerProOutputBuffer asetekCoolerProOutputBuffer = new AsetekCoolerProOutputBuffer(AsetekCoolerProCommand.SetExternalTemperature);
                    asetekCoolerProOutputBuffer.Add(temperature);
                    // Reply byte 3 decides whether the mode stays active; false makes the next
                    // call send the enable command again.
                    useExternalTemperature = GetData(asetekCoolerProOutputBuffer).GetBoolean(3);
                }
            }
            else if (useExternalTemperature)
            {
                // The flag is cleared before the disable write, and a failed disable is ignored.
                useExternalTemperature = false;
                SetEnabled(AsetekCoolerProCommand.UseExternalTemperature, enabled: false);
            }
        }

        private float GetLiquidTemperature()
        {
            // The liquid temperature is a float at reply offset 3.
            return GetData(AsetekCoolerProCommand.GetLiquidTemperature).GetSingle(3);
        }

        private byte[] GetFirmwareVersion()
        {
            // Four version bytes are taken from reply offset 3.
            byte[] result = GetData(AsetekCoolerProCommand.GetFirmwareVersion).Data.Skip(3).Take(4)
                .ToArray();
            // EnterBootloaderMode turns restarts off; the first successful firmware read afterward
            // turns them back on.
            if (!base.RestartEnabled)
            {
                base.RestartEnabled = true;
            }

            return result;
        }

        private bool RunFirmwareUpdate(string path)
        {
            // Bootloader entry happens before the guard is acquired. Its result is what this
            // method returns, whatever the later transfer does.
            bool result = EnterBootloaderMode();

            AquireGuard();
            try
            {
                CachedDevices.Remove(this);
                // The transfer runs in a continuation after 5 seconds. The guard is released as
                // soon as the continuation is scheduled, not when the update ends.
                Task.Delay(5000).ContinueWith(delegate (Task t)
                {
                    SendFirmwareUpdateData(path);
                });
            }
            finally
            {
                ReleaseGuard();
            }

            return result;
        }

        private void SendFirmwareUpdateData(string path)
        {
            if (Communicator != null)
            {
                FirmwareUpdateLib.Asetek.AsetekProFirmwareUpdateProcess firmwareUpdateProcess;
                // The lock is held for the whole update and its report.
                using (ElmetecThreadDevicesGuardLock elmetecThreadDevicesGuardLock = new ElmetecThreadDevicesGuardLock())
                {
                    try
                    {
                        firmwareUpdateProcess = new FirmwareUpdateLib.Asetek.AsetekProFirmwareUpdateProcess(path);
                        firmwareUpdateProcess.UpdateFirmware();
                        // 100 is reported as the completion percentage after UpdateFirmware
                        // returns.
                        Communicator.SendVisitData(new DeviceCommunicationData[1]
                        {
                            new DeviceCommunicationData(DeviceInstance, tokenParser.CreateToken(AsetekCoolerProSensorType.FirmwarePercentage), new byte[1] { 100 })
                        });
                    }
                    catch (Exception)
                    {
                        // Any exception during the update is reported as FirmwareError with an
                        // empty payload and is not rethrown.
                        Communicator.SendVisitData(new DeviceCommunicationData[1]
                        {
                            new DeviceCommunicationData(DeviceInstance, tokenParser.CreateToken(AsetekCoolerProSensorType.FirmwareError), new byte[0])
                        });
                    }
                }
            }
        }

        private bool EnterBootloaderMode()
        {
            bool entered = false;
            try
            {
                AsetekCoolerProOutputBuffer asetekCoolerProOutputBuffer = new AsetekCoolerProOutputBuffer(AsetekCoolerProCommand.EnterBootloaderMode);
                asetekCoolerProOutputBuffer.Add((ushort)165);
                asetekCoolerProOutputBuffer.Add((ushort)60);
                // Entry counts as successful when the reply's Luid equals the cached Luid.
                entered = (GetData(asetekCoolerProOutputBuffer).Luid == Luid);
            }
            catch (USBDeviceReadException)
            {
                // A read failure here is counted as entry into bootloader mode.
                entered = true;
            }
            catch (Exception)
            {
            }

            // Restarts stay off while the device is believed to be in bootloader mode.
            base.RestartEnabled = !entered;
            return entered;
        }

        private RgbColor GetColorByExternalTemperature(IReadableSettings settings)
        {
            RgbColor result = RgbColor.Empty;
            IGroupsService groupsService = GroupsServiceProvider.Instance.GroupsService;
            SensorInstance sensor = new SensorInstance
            {
                ParentDevice = DeviceInstance,
                OriginalName = "Fan"
            };
            GroupSetting groupSetting = groupsService.GetGroupSetting(sensor);
            // A colour is computed only when a group setting exists and its instance is this
            // device's "Fan" sensor; otherwise RgbColor.Empty is returned.
            if (groupSetting != null && groupSetting.Instance == sensor)
            {
                double temperature = 0.0;
                // The group temperature is used when its sensor belongs to another device;
                // otherwise the device's own liquid temperature is read, which is one more device
                // request.
                if (groupSetting.Temp.ParentDevice != DeviceInstance)
                {
                    temperature = groupsService.GetGroupTemperature(groupSetting.Temp);
                }
                else
                {
                    temperature = GetLiquidTemperature();
                }

                sensor = new SensorInstance
                {
                    ParentDevice = DeviceInstance,
                    OriginalName = "LED"
                };
                AsetekProLedColorSensorSettings asetekProLedColorSensorSettings = settings.GetAsetekProLedColorSensorSettings(sensor);
                // Without LED colour settings for this device's "LED" sensor, the result stays
                // RgbColor.Empty.
                if (asetekProLedColorSensorSettings != null)
                {
                    // The temperatures are widened to double for the interpolator, which maps the
                    // current temperature onto the configured colour stops.
                    result = LedColorInterpolator.Interpolate(Enumerable.ToArray(Enumerable.Select(asetekProLedColorSensorSettings.TempModeTemperatures, (float t) => (double)t)), asetekProLedColorSensorSettings.TempModeColors.ToArray(), temperature);
                }
            }

            return result;
        }

        private bool HandleDirectLight(byte[] bytes)
        {
            try
            {
                int offset = 0;
                // Payload: bytes 0–7 hold an Int64 deadline in ticks, compared against local
                // DateTime.Now; bytes 8–10 hold RGB. Frames whose deadline has passed are dropped.
                long deadline = BitConverter.ToInt64(bytes, 0);
                offset += 8;
                if (deadline > DateTime.Now.Ticks)
                {
                    // When the wall-clock second changes, the previous second's frame count is
                    // printed and reset; the current frame then counts as the first.
                    int second = DateTime.Now.Second;
                    if (this.second != second)
                    {
                        this.second = second;
                        Console.WriteLine("===>> " + GetType().Name + ": " + frames);
                        frames = 0;
                    }

                    frames++;
                    // Each frame sends two writes: enabling direct mode, then the colour. The
                    // colour is skipped if enabling fails.
                    return SetDirectLightEnabled(value: true) && SetDirectLight(bytes[offset++], bytes[offset++], bytes[offset++]);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not propagated to ProcessControlData.
                logger.Error("Probably connection error. See more here: " + ex.Message);
            }

            // True is returned both for dropped expired frames and after exceptions; only a failed
            // write yields false.
            return true;
        }
    }
}
