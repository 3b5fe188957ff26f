// Stand-in for one USB HID interface of a device that is not on these machines (HidSharp HidDevice and
// HidStream subclasses): reports written to the stream go to the device, its answers are read back.
namespace CyvaVan.Stubs.HidDevices
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using HidSharp;

    /// <summary>
    /// The device behind a stand-in HID interface: it answers one output report with one input report.
    /// </summary>
    public interface IStandInReportHandler
    {
        byte[] Answer(byte[] report);
    }

    public class StandInHidDevice : HidDevice
    {
        public const int ReportLength = 65;

        private readonly IStandInReportHandler handler;
        private readonly int vendorId;
        private readonly int productId;
        private readonly int releaseNumberBcd;
        private readonly string serial;

        public StandInHidDevice(IStandInReportHandler handler, int vendorId, int productId, int releaseNumberBcd, string serial)
        {
            this.handler = handler;
            this.vendorId = vendorId;
            this.productId = productId;
            this.releaseNumberBcd = releaseNumberBcd;
            this.serial = serial;
        }

        /// <summary>
        /// Windows form, as the callers take the serial from the third '#' field.
        /// </summary>
        public override string DevicePath
        {
            get { return string.Format(@"\\?\hid#vid_{0:x4}&pid_{1:x4}#{2}#{{4d1e55b2-f16f-11cf-88cb-001111000030}}", this.vendorId, this.productId, this.serial); }
        }

        public override int VendorID
        {
            get { return this.vendorId; }
        }

        public override int ProductID
        {
            get { return this.productId; }
        }

        public override int ReleaseNumberBcd
        {
            get { return this.releaseNumberBcd; }
        }

        public override string GetFileSystemName()
        {
            return this.DevicePath;
        }

        public override string GetManufacturer(GetStringFlags flags)
        {
            // Gives fixed text and ignores the flags, whereas HidSharp reads the manufacturer
            // string from the device itself.
            return "Stand-in";
        }

        public override string GetProductName(GetStringFlags flags)
        {
            return string.Format("Stand-in {0:x4}", this.productId);
        }

        public override string GetSerialNumber(GetStringFlags flags)
        {
            return this.serial;
        }

        public override int GetMaxInputReportLength()
        {
            return ReportLength;
        }

        public override int GetMaxOutputReportLength()
        {
            return ReportLength;
        }

        public override int GetMaxFeatureReportLength()
        {
            return 0;
        }

        protected override DeviceStream OpenDeviceDirectly(OpenConfiguration openConfig)
        {
            return new StandInHidStream(this, this.handler);
        }
    }

    public class StandInHidStream : HidStream
    {
        private readonly IStandInReportHandler handler;
        private readonly Queue<byte[]> answers = new Queue<byte[]>();

        public StandInHidStream(HidDevice device, IStandInReportHandler handler)
            : base(device)
        {
            this.handler = handler;
            this.ReadTimeout = 500;
            this.WriteTimeout = 500;
        }

        public override int ReadTimeout { get; set; }

        public override int WriteTimeout { get; set; }

        public override void Write(byte[] buffer, int offset, int count)
        {
            var report = new byte[count];
            Array.Copy(buffer, offset, report, 0, count);
            var answer = this.handler.Answer(report);
            lock (this.answers)
            {
                if (answer != null)
                {
                    this.answers.Enqueue(answer);
                }
            }
        }

        /// <summary>
        /// A device that has nothing to answer lets the read time out, as a real one does.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            byte[] answer;
            lock (this.answers)
            {
                if (this.answers.Count == 0)
                {
                    // With no queued answer this throws at once and never waits out ReadTimeout,
                    // whereas a HidSharp stream on a real device waits up to ReadTimeout for an
                    // input report before it throws TimeoutException.
                    throw new TimeoutException("The stand-in device sent no report.");
                }

                answer = this.answers.Dequeue();
            }

            var length = Math.Min(count, answer.Length);
            Array.Copy(answer, 0, buffer, offset, length);
            return length;
        }

        public override void GetFeature(byte[] buffer, int offset, int count)
        {
            throw new IOException("The stand-in device has no feature reports.");
        }

        public override void SetFeature(byte[] buffer, int offset, int count)
        {
            throw new IOException("The stand-in device has no feature reports.");
        }
    }
}
