// Stand-in for attached USB HID devices, at the boundary between the modules and HidSharp.
// HidSharp finds no devices here (no hardware). A StandInHidDevice is a HidSharp HidDevice whose
// stream hands each output report to the device's own logic and queues the input reports it
// answers with; put on the HID provider's device list (HidFamilies' StandInDeviceList), the
// modules find and open it through HidSharp's own Open().
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using HidSharp;

namespace CyvaVan.StandIns.Hid
{
    public abstract class StandInHidDevice : HidDevice
    {
        private readonly int vendorId;
        private readonly int productId;
        private readonly string serial;
        private readonly string productName;
        private readonly int reportLength;

        protected StandInHidDevice(int vendorId, int productId, string serial, string productName, int reportLength)
        {
            this.vendorId = vendorId;
            this.productId = productId;
            this.serial = serial;
            this.productName = productName;
            this.reportLength = reportLength;
        }

        /// <summary>
        /// Windows form of the path, "\\?\hid#vid_xxxx&amp;pid_xxxx#serial#{guid}", which the modules
        /// split on '#' to get the serial.
        /// </summary>
        public override string DevicePath
        {
            get { return string.Format(@"\\?\hid#vid_{0:x4}&pid_{1:x4}#{2}#{{4d1e55b2-f16f-11cf-88cb-001111000030}}", vendorId, productId, serial); }
        }

        public override int VendorID { get { return vendorId; } }

        public override int ProductID { get { return productId; } }

        public override int ReleaseNumberBcd { get { return 0x0100; } }

        public override int GetMaxInputReportLength() { return reportLength; }

        public override int GetMaxOutputReportLength() { return reportLength; }

        public override int GetMaxFeatureReportLength() { return 0; }

        public override string GetFileSystemName() { return DevicePath; }

        public override string GetFriendlyName() { return productName; }

        public override string GetManufacturer(GetStringFlags flags) { return "Stand-in"; }

        public override string GetProductName(GetStringFlags flags) { return productName; }

        public override string GetSerialNumber(GetStringFlags flags) { return serial; }

        protected override DeviceStream OpenDeviceDirectly(OpenConfiguration openConfig)
        {
            return new StandInHidStream(this);
        }

        /// <summary>
        /// The device's answer to one output report (report id in byte 0): the input reports it
        /// sends back, possibly none.
        /// </summary>
        protected internal abstract IEnumerable<byte[]> OnOutputReport(byte[] report);
    }

    public class StandInHidStream : HidStream
    {
        private readonly StandInHidDevice device;
        private readonly Queue<byte[]> inputReports = new Queue<byte[]>();
        private bool closed;

        internal StandInHidStream(StandInHidDevice device)
            : base(device)
        {
            this.device = device;
            ReadTimeout = Timeout.Infinite;
            WriteTimeout = Timeout.Infinite;
        }

        public override int ReadTimeout { get; set; }

        public override int WriteTimeout { get; set; }

        public override void Write(byte[] buffer, int offset, int count)
        {
            CheckOpen();
            var report = new byte[count];
            Buffer.BlockCopy(buffer, offset, report, 0, count);

            IEnumerable<byte[]> replies;
            lock (device)
            {
                replies = device.OnOutputReport(report).ToList();
            }

            lock (inputReports)
            {
                foreach (var reply in replies)
                {
                    inputReports.Enqueue(reply);
                }

                Monitor.PulseAll(inputReports);
            }
        }

        /// <summary>
        /// Gives the next input report; with none within ReadTimeout it throws TimeoutException,
        /// as HidSharp's streams do.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            CheckOpen();
            lock (inputReports)
            {
                var deadline = ReadTimeout == Timeout.Infinite ? DateTime.MaxValue : DateTime.UtcNow.AddMilliseconds(ReadTimeout);
                while (inputReports.Count == 0)
                {
                    var left = deadline == DateTime.MaxValue ? Timeout.Infinite : (int)Math.Max(0, (deadline - DateTime.UtcNow).TotalMilliseconds);
                    if (left == 0 || !Monitor.Wait(inputReports, left))
                    {
                        if (inputReports.Count == 0)
                        {
                            throw new TimeoutException("The operation has timed out.");
                        }
                    }
                }

                var report = inputReports.Dequeue();
                int length = Math.Min(count, report.Length);
                Buffer.BlockCopy(report, 0, buffer, offset, length);
                return length;
            }
        }

        public override void GetFeature(byte[] buffer, int offset, int count)
        {
            throw new System.IO.IOException("The device has no feature reports.");
        }

        public override void SetFeature(byte[] buffer, int offset, int count)
        {
            throw new System.IO.IOException("The device has no feature reports.");
        }

        protected override void Dispose(bool disposing)
        {
            closed = true;
            base.Dispose(disposing);
        }

        private void CheckOpen()
        {
            if (closed)
            {
                throw new ObjectDisposedException("StandInHidStream");
            }
        }
    }
}
