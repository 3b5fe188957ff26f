// Stand-in for the USB HID devices of the Coolit coolers and the HX and Ixsavo power supplies,
// which are not on these machines. Each device is a HidSharp HidDevice in the device list that
// 017's HID provider reads (its list is widened once to hold them), so the provider finds it and
// 021's HidRegisters opens, writes and reads it through HidSharp's Open() like a real one.
// The device speaks 021's register protocol (see HidRegisters) and answers from a simulated
// device state (021's FakeHidRegisters): a fan set to 60 % reports the speed that follows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CyvaVan.Common.DevicesDefinitions;
using CyvaVan.Common.DevicesDefinitions.Coolit;
using CyvaVan.Common.DevicesDefinitions.Ixsavo;
using CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit;
using CyvaVan.Module.Common.HID;
using CyvaVan.Module.HidDevices;
using CyvaVan.Module.HidDevices.Coolit;
using CyvaVan.Module.HidDevices.Mocks;
using HidSharp;

namespace HidFamilies
{
    public static class HidFamilyStandIns
    {
        public static void AddCoolit(CoolitModel model, string serial)
        {
            StandInDeviceList.Add(Coolit(model, serial));
        }

        public static void AddPowerSupplyUnit(Pids pid, string serial)
        {
            StandInDeviceList.Add(PowerSupplyUnit(pid, serial));
        }

        public static void AddIxsavo(string serial)
        {
            StandInDeviceList.Add(Ixsavo(serial));
        }

        public static RegisterHidDevice Coolit(CoolitModel model, string serial)
        {
            return new RegisterHidDevice(Convert.ToInt32(CoolitUtils.CoolitPid, 16), serial,
                new FakeCoolitRegisters(model), typeof(CoolitSensorType), typeof(CoolitControllerType));
        }

        public static RegisterHidDevice PowerSupplyUnit(Pids pid, string serial)
        {
            return new RegisterHidDevice((int)pid, serial,
                new FakePowerSupplyUnitRegisters(pid.ToString().Substring(3, 2).ToUpperInvariant() + pid.ToString().Substring(5)), typeof(PowerSupplyUnitSensorType), typeof(PowerSupplyUnitControllerType));
        }

        public static RegisterHidDevice Ixsavo(string serial)
        {
            return new RegisterHidDevice((int)Pids.PsuRm, serial,
                new FakeIxsavoPsuRegisters(), typeof(IxsavoPsuSensorType), null);
        }
    }

    /// <summary>
    /// The HID provider's device list with the stand-in devices added to it.
    /// </summary>
    public class StandInDeviceList : DeviceList
    {
        private static readonly List<Device> devices = new List<Device>();

        private readonly DeviceList platform;

        private StandInDeviceList(DeviceList platform)
        {
            this.platform = platform;
        }

        public override bool AreDriversBeingInstalled => platform.AreDriversBeingInstalled;

        public static void Add(Device device)
        {
            lock (devices)
            {
                devices.Add(device);
                Install();
            }
        }

        /// <summary>
        /// Puts the stand-in devices into the provider's list again where another list has taken
        /// its place; the widened list keeps the devices of the list it takes the place of. Setting
        /// the list drops the provider's cached scan, so devices added since are seen at once.
        /// </summary>
        public static void Install()
        {
            var current = HidDeviceCachedProvider.DeviceList;
            HidDeviceCachedProvider.DeviceList = current is StandInDeviceList ? current : new StandInDeviceList(current);
        }

        public override IEnumerable<Device> GetAllDevices()
        {
            lock (devices)
            {
                return platform.GetAllDevices().Concat(devices.ToList()).ToList();
            }
        }
    }

    public class RegisterHidDevice : HidDevice
    {
        public const int ReportLength = 65;

        private readonly string serial;

        public RegisterHidDevice(int productId, string serial, IHidRegisters registers, Type readRegisters, Type writeRegisters)
        {
            ProductID = productId;
            this.serial = serial;
            Registers = registers;
            ReadRegisters = readRegisters;
            WriteRegisters = writeRegisters;
        }

        public IHidRegisters Registers { get; }

        public Type ReadRegisters { get; }

        public Type WriteRegisters { get; }

        public override int VendorID => (int)Vids.Elmetec;

        public override int ProductID { get; }

        public override int ReleaseNumberBcd => 0x0100;

        public override string DevicePath => string.Format("standin:hid/{0:x4}/{1}", ProductID, serial);

        public override string GetFileSystemName() => DevicePath;

        public override string GetSerialNumber(GetStringFlags flags) => serial;

        public override int GetMaxInputReportLength() => ReportLength;

        public override int GetMaxOutputReportLength() => ReportLength;

        public override int GetMaxFeatureReportLength() => 0;

        protected override DeviceStream OpenDeviceDirectly(OpenConfiguration openConfig)
        {
            return new RegisterHidStream(this);
        }
    }

    /// <summary>
    /// Takes one request report and queues its reply report: [0, status, length, data...].
    /// Status 1 is a refused request (unknown register or index, or a setting out of range).
    /// </summary>
    public class RegisterHidStream : HidStream
    {
        private readonly RegisterHidDevice device;

        private readonly Queue<byte[]> replies = new Queue<byte[]>();

        public RegisterHidStream(RegisterHidDevice device) : base(device)
        {
            this.device = device;
            ReadTimeout = WriteTimeout = 500;
        }

        public override int ReadTimeout { get; set; }

        public override int WriteTimeout { get; set; }

        public override void Write(byte[] buffer, int offset, int count)
        {
            var request = buffer.Skip(offset).Take(count).ToArray();
            byte[] data;
            byte status = 0;
            try
            {
                data = Handle(request[1], request[2], request[3], request.Skip(5).Take(request[4]).ToArray());
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is IndexOutOfRangeException || ex is InvalidCastException)
            {
                data = new byte[0];
                status = 1;
            }

            var reply = new byte[RegisterHidDevice.ReportLength];
            reply[1] = status;
            reply[2] = (byte)data.Length;
            data.CopyTo(reply, 3);
            lock (replies)
            {
                replies.Enqueue(reply);
                Monitor.PulseAll(replies);
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            lock (replies)
            {
                if (replies.Count == 0 && !Monitor.Wait(replies, ReadTimeout))
                {
                    throw new TimeoutException();
                }

                var reply = replies.Dequeue();
                var length = Math.Min(count, reply.Length);
                Array.Copy(reply, 0, buffer, offset, length);
                return length;
            }
        }

        public override void GetFeature(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override void SetFeature(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        private byte[] Handle(byte command, byte register, byte index, byte[] data)
        {
            switch (command)
            {
                case HidRegisters.IdentifyCommand:
                    return new[] { device.Registers.Identify() };
                case HidRegisters.ReadCommand:
                    return device.Registers.Read(RegisterOf(device.ReadRegisters, register), index);
                case HidRegisters.WriteCommand:
                    device.Registers.Write(RegisterOf(device.WriteRegisters, register), index, data);
                    return new byte[0];
                default:
                    throw new ArgumentOutOfRangeException(nameof(command));
            }
        }

        private static Enum RegisterOf(Type registers, byte register)
        {
            if (registers == null)
            {
                throw new NotSupportedException();
            }

            return (Enum)Enum.GetValues(registers).GetValue(register);
        }
    }
}
