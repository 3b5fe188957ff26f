namespace CyvaVan.Module.ProDevices.Common
{
    using System;
    using CyvaVan.Common;
    using CyvaVan.Common.DevicesDefinitions.ProDevices;
    using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;

    /// <summary>
    /// ProDeviceOutputBufferBuilder class.
    /// </summary>
    internal abstract class ProDeviceOutputBufferBuilder
    {
        #region Data members

        private readonly byte[] bufferData;
        private int pos;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ProDeviceOutputBufferBuilder"/> class.
        /// </summary>
        protected ProDeviceOutputBufferBuilder()
        {
            // The constructor reads the abstract BufferSize, so a subclass must return it without
            // depending on its own instance fields, which are not yet set when this runs.
            this.bufferData = new byte[this.BufferSize];
            this.pos = 0;
        }

        /// <summary>
        /// Gets BufferSize.
        /// </summary>
        public abstract int BufferSize { get; }

        /// <summary>
        /// Gets BufferData.
        /// </summary>
        public byte[] BufferData { get { return this.bufferData; } }

        /// <summary>
        /// Gets Position.
        /// </summary>
        public int Position
        {
            get { return this.pos; }
            protected set { this.pos = value; }
        }

        /// <summary>
        /// SetCommandCode.
        /// </summary>
        /// <param name="code"><see cref="byte"/> as code.</param>
        /// <returns><see cref="ProDeviceOutputBufferBuilder"/>.</returns>
        public ProDeviceOutputBufferBuilder SetCommandCode(byte code)
        {
            // The command code goes at the current position, so it must be the first call on a
            // fresh builder for it to land in byte 0.
            this.BufferData[this.Position++] = code;
            return this;
        }

        /// <summary>
        /// SetValue.
        /// </summary>
        /// <param name="value"><see cref="byte"/> as value.</param>
        /// <returns><see cref="ProDeviceOutputBufferBuilder"/>.</returns>
        public ProDeviceOutputBufferBuilder SetValue(byte value)
        {
            this.AddByte(value);
            return this;
        }

        /// <summary>
        /// SetExternalTemperature.
        /// </summary>
        /// <param name="value"><see cref="double"/> as value.</param>
        /// <returns><see cref="ProDeviceOutputBufferBuilder"/>.</returns>
        public ProDeviceOutputBufferBuilder SetExternalTemperature(double value)
        {
            // Degrees are sent as hundredths: 37.25 becomes 3725. The cast truncates toward zero,
            // so 37.259 also becomes 3725.
            int val = (int)(value * 100);
            this.AddInt(val);

            return this;
        }

        /// <summary>
        /// SetDeviceId.
        /// </summary>
        /// <param name="value"><see cref="uint"/> as deviceId.</param>
        /// <returns><see cref="ProDeviceOutputBufferBuilder"/>.</returns>
        public ProDeviceOutputBufferBuilder SetDeviceId(uint value)
        {
            byte[] data = BitConverter.GetBytes(value);
            // BitConverter gives host order, which is little-endian on Windows, so reversing
            // yields big-endian. For example, 0x12345678 is written as 12 34 56 78.
            Array.Reverse(data);

            this.AddBytes(data);
            return this;
        }

        /// <summary>
        /// SetLedStripeIndex.
        /// </summary>
        /// <param name="stripIndex"><see cref="ProDeviceLedStripIndexType"/> as stripIndex.</param>
        /// <returns><see cref="ProDeviceOutputBufferBuilder"/>.</returns>
        public ProDeviceOutputBufferBuilder SetLedStripeIndex(ProDeviceLedStripIndexType stripIndex)
        {
            this.AddByte((byte)stripIndex);
            return this;
        }

        /// <summary>
        /// SetRGBColor.
        /// </summary>
        /// <param name="r"><see cref="byte"/> as r.</param>
        /// <param name="g"><see cref="byte"/> as g.</param>
        /// <param name="b"><see cref="byte"/> as b.</param>
        /// <returns><see cref="ProDeviceOutputBufferBuilder"/>.</returns>
        public ProDeviceOutputBufferBuilder SetRGBColor(byte r, byte g, byte b)
        {
            this.AddByte(r);
            this.AddByte(g);
            this.AddByte(b);
            return this;
        }

        /// <summary>
        /// SetLedSequence.
        /// </summary>
        /// <param name="command"><see cref="ProDeviceLedCommand"/> as command.</param>
        /// <returns><see cref="ProDeviceOutputBufferBuilder"/>.</returns>
        public ProDeviceOutputBufferBuilder SetLedSequence(ProDeviceLedCommand command)
        {
            // The command's byte array is appended in full with no length prefix, so its size must
            // fit in what remains of the buffer.
            this.AddBytes(command.ToByteArray());
            return this;
        }

        /// <summary>
        /// SetGroupLed.
        /// </summary>
        /// <param name="command"><see cref="ProDeviceGroupLedCommand"/> as command.</param>
        /// <returns><see cref="ProDeviceOutputBufferBuilder"/>.</returns>
        public ProDeviceOutputBufferBuilder SetGroupLed(ProDeviceGroupLedCommand command)
        {
            this.AddBytes(command.ToByteArray());
            return this;
        }

        /// <summary>
        /// SetFanIndex.
        /// </summary>
        /// <param name="index"><see cref="ProDeviceFanIndexType"/> as index.</param>
        /// <returns><see cref="ProDeviceOutputBufferBuilder"/>.</returns>
        public ProDeviceOutputBufferBuilder SetFanIndex(ProDeviceFanIndexType index)
        {
            this.AddByte((byte)index);
            return this;
        }

        /// <summary>
        /// SetFanSpeed.
        /// </summary>
        /// <param name="value"><see cref="ushort"/> as value.</param>
        /// <returns><see cref="ProDeviceOutputBufferBuilder"/>.</returns>
        public ProDeviceOutputBufferBuilder SetFanSpeed(ushort value)
        {
            this.AddUint16(value);
            return this;
        }

        /// <summary>
        /// SetFanCurveData.
        /// </summary>
        /// <param name="presetData"><see cref="ProDeviceFanSpeedTempPresetData"/> as presetData.</param>
        /// <returns><see cref="ProDeviceOutputBufferBuilder"/>.</returns>
        public ProDeviceOutputBufferBuilder SetFanCurveData(ProDeviceFanSpeedTempPresetData presetData)
        {
            // All temperature points are written first and then all fan points, each as two
            // big-endian bytes. A temperature of 40 is sent as 4000, or 0x0FA0.
            for (int i = 0; i < presetData.TempValues.Length; i++)
            {
                this.AddInt(100 * presetData.TempValues[i]);
            }

            for (int i = 0; i < presetData.FanPoints.Length; i++)
            {
                // Fan points are sent as they are, with no scaling, unlike the temperatures above.
                this.AddInt(presetData.FanPoints[i]);
            }

            return this;
        }

        /// <summary>
        /// SetTempIndex.
        /// </summary>
        /// <param name="index"><see cref="ProDeviceTempIndexType"/> as index.</param>
        /// <returns><see cref="ProDeviceOutputBufferBuilder"/>.</returns>
        public ProDeviceOutputBufferBuilder SetTempIndex(ProDeviceTempIndexType index)
        {
            this.AddByte((byte)index);
            return this;
        }

        /// <summary>
        /// SetVoltageIndex.
        /// </summary>
        /// <param name="index"><see cref="ProDeviceVoltageIndexType"/> as index.</param>
        /// <returns><see cref="ProDeviceOutputBufferBuilder"/>.</returns>
        public ProDeviceOutputBufferBuilder SetVoltageIndex(ProDeviceVoltageIndexType index)
        {
            this.AddByte((byte)index);
            return this;
        }

        /// <summary>
        /// AddByte.
        /// </summary>
        /// <param name="data"><see cref="byte"/> as data.</param>
        protected void AddByte(byte data)
        {
            // No bounds check is made here. Writing past BufferSize throws
            // IndexOutOfRangeException, and the position has already been advanced when that
            // happens.
            this.bufferData[this.pos++] = data;
        }

        /// <summary>
        /// AddBytes.
        /// </summary>
        /// <param name="data"><see cref="byte"/> as data.</param>
        protected void AddBytes(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                this.bufferData[this.pos++] = data[i];
            }
        }

        /// <summary>
        /// AddInt.
        /// </summary>
        /// <param name="value"><see cref="int"/> as value.</param>
        protected void AddInt(int value)
        {
            // Only the low 16 bits are kept. 70000 (0x11170) is sent as 0x1170, and -1 is sent as
            // 0xFFFF.
            this.AddUint16((ushort)(value & 0xffff));
        }

        /// <summary>
        /// AddUint16.
        /// </summary>
        /// <param name="value"><see cref="ushort"/> as value.</param>
        protected void AddUint16(ushort value)
        {
            CLinkUint16 HighLow = new CLinkUint16(value);
            // The high byte is written first, which makes every 16-bit field big-endian: 0x1234
            // becomes 12 34.
            this.bufferData[this.pos++] = HighLow.HighByte;
            this.bufferData[this.pos++] = HighLow.LowByte;
        }
    }
}
