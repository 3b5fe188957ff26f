namespace CyvaVan.Module.ProDevices.Common.FanDevice
{
    using CyvaVan.Common.DevicesDefinitions.ProDevices;
    using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;

    /// <summary>
    /// ProFanDeviceDataProcessor class.
    /// </summary>
    internal abstract class ProFanDeviceDataProcessor : ProDeviceDataProcessor, IProFanDeviceDataReader, IProFanDeviceDataWriter
    {
        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="ProFanDeviceDataProcessor"/> class.
        /// </summary>
        /// <param name="hidCommunicationHandler"><see cref="ProDeviceHidCommunicationHandler"/> as hidCommunicationHandler.</param>
        protected ProFanDeviceDataProcessor(ProDeviceHidCommunicationHandler hidCommunicationHandler)
            : base(hidCommunicationHandler)
        {
        }
        #endregion

        #region IProFanDeviceDataReader implementation

        /// <summary>
        /// ReadTempState.
        /// </summary>
        /// <returns><see cref="ProDeviceTempStateCode[]"/>.</returns>
        public ProDeviceTempStateCode[] ReadTempState()
        {
            var buffer = this.CreateOutputBuilderForCommand(0x10);
            // The reply holds a state for each temperature channel, and callers index it by the
            // enum value.
            return this.WriteAndRead(buffer).GetTempMask();
        }

        /// <summary>
        /// ReadTempValue.
        /// </summary>
        /// <param name="index"><see cref="ProDeviceTempIndexType"/> as index.</param>
        /// <returns><see cref="double"/>.</returns>
        public double ReadTempValue(ProDeviceTempIndexType index)
        {
            var buffer = this.CreateOutputBuilderForCommand(0x11).SetTempIndex(index);
            return this.WriteAndRead(buffer).GetTempValue();
        }

        /// <summary>
        /// ReadVoltageValue.
        /// </summary>
        /// <param name="index"><see cref="ProDeviceVoltageIndexType"/> as index.</param>
        /// <returns><see cref="double"/>.</returns>
        public double ReadVoltageValue(ProDeviceVoltageIndexType index)
        {
            var buffer = this.CreateOutputBuilderForCommand(0x12).SetVoltageIndex(index);
            return this.WriteAndRead(buffer).GetVoltageValue();
        }

        /// <summary>
        /// ReadFanState.
        /// </summary>
        /// <returns><see cref="ProDeviceFanStateCode[]"/>.</returns>
        public ProDeviceFanStateCode[] ReadFanState()
        {
            var buffer = this.CreateOutputBuilderForCommand(0x20);
            return this.WriteAndRead(buffer).GetFanMask();
        }

        /// <summary>
        /// ReadFanSpeed.
        /// </summary>
        /// <param name="index"><see cref="ProDeviceFanIndexType"/> as index.</param>
        /// <returns><see cref="ushort"/>.</returns>
        public ushort ReadFanSpeed(ProDeviceFanIndexType index)
        {
            var buffer = this.CreateOutputBuilderForCommand(0x21).SetFanIndex(index);
            return this.WriteAndRead(buffer).GetFanSpeed();
        }

        /// <summary>
        /// ReadFanPower.
        /// </summary>
        /// <param name="index"><see cref="ProDeviceFanIndexType"/> as index.</param>
        /// <returns><see cref="byte"/>.</returns>
        public byte ReadFanPower(ProDeviceFanIndexType index)
        {
            var buffer = this.CreateOutputBuilderForCommand(0x22).SetFanIndex(index);
            return this.WriteAndRead(buffer).GetFanPower();
        }
        #endregion

        #region IProFanDeviceDataWriter implementation

        /// <summary>
        /// WriteFanPower.
        /// </summary>
        /// <param name="index"><see cref="ProDeviceFanIndexType"/> as index.</param>
        /// <param name="value"><see cref="byte"/> as value.</param>
        public void WriteFanPower(ProDeviceFanIndexType index, byte value)
        {
            var buffer = this.CreateOutputBuilderForCommand(0x23).SetFanIndex(index).SetValue(value);
            // The command is sent only when the cache allows it for this fan and these exact
            // bytes. This gate holds for the fan power, speed and curve writes.
            if (this.commandsCache.CanSetFan(index, buffer.BufferData))
            {
                this.WriteAndRead(buffer);
            }
        }

        /// <summary>
        /// WriteFanSpeed.
        /// </summary>
        /// <param name="index"><see cref="ProDeviceFanIndexType"/> as index.</param>
        /// <param name="value"><see cref="ushort"/> as value.</param>
        public void WriteFanSpeed(ProDeviceFanIndexType index, ushort value)
        {
            var buffer = this.CreateOutputBuilderForCommand(0x24).SetFanIndex(index).SetFanSpeed(value);
            if (this.commandsCache.CanSetFan(index, buffer.BufferData))
            {
                this.WriteAndRead(buffer);
            }
        }

        /// <summary>
        /// WriteFanCurve.
        /// </summary>
        /// <param name="tempIndex"><see cref="ProDeviceTempIndexType"/> as index.</param>
        /// <param name="fanIndex"><see cref="ProDeviceFanIndexType"/> as index.</param>
        /// <param name="presetData"><see cref="ProDeviceFanSpeedTempPresetData"/> as presetData.</param>
        public void WriteFanCurve(ProDeviceTempIndexType tempIndex, ProDeviceFanIndexType fanIndex, ProDeviceFanSpeedTempPresetData presetData)
        {
            // The fan index is written before the temperature index, which is the reverse of this
            // method's parameter order.
            var buffer = this.CreateOutputBuilderForCommand(0x25).SetFanIndex(fanIndex).SetTempIndex(tempIndex).SetFanCurveData(presetData);
            if (this.commandsCache.CanSetFan(fanIndex, buffer.BufferData))
            {
                this.WriteAndRead(buffer);
            }
        }

        /// <summary>
        /// WriteFanExternalTemperature.
        /// </summary>
        /// <param name="index"><see cref="ProDeviceFanIndexType"/> as index.</param>
        /// <param name="value"><see cref="double"/> as value.</param>
        public void WriteFanExternalTemperature(ProDeviceFanIndexType index, double value)
        {
            var buffer = this.CreateOutputBuilderForCommand(0x26).SetFanIndex(index).SetExternalTemperature(value);
            // Unlike the other fan writes, this one is never filtered through the command cache,
            // so every call goes to the device.
            this.WriteAndRead(buffer);
        }

        /// <summary>
        /// WriteFanForce3pinMode.
        /// </summary>
        /// <param name="value"><see cref="bool"/> as value.</param>
        public void WriteFanForce3pinMode(bool value)
        {
            var buffer = this.CreateOutputBuilderForCommand(0x27).SetValue((byte)(value ? 0x01 : 0x00));
            this.WriteAndRead(buffer);
        }

        /// <summary>
        /// ReadFanDetectionType.
        /// </summary>
        /// <param name="index"><see cref="ProDeviceFanIndexType"/> as index.</param>
        /// <returns>ProDeviceFanDetectionType.</returns>
        public ProDeviceFanDetectionType ReadFanDetectionType(ProDeviceFanIndexType index)
        {
            // Reading uses command 0x29 with sub-value 0x01, and writing below uses 0x28 with
            // 0x02. The detection type is taken from byte 3 of the reply.
            var buffer = this.CreateOutputBuilderForCommand(0x29).SetValue(0x01).SetFanIndex(index);
            return (ProDeviceFanDetectionType)this.WriteAndRead(buffer).GetByte(3);
        }

        /// <summary>
        /// WriteFanDetectionType.
        /// </summary>
        /// <param name="index"><see cref="ProDeviceFanIndexType"/> as index.</param>
        /// <param name="value"><see cref="ProDeviceFanDetectionType"/> as value.</param>
        public void WriteFanDetectionType(ProDeviceFanIndexType index, ProDeviceFanDetectionType value)
        {
            var buffer = this.CreateOutputBuilderForCommand(0x28).SetValue(0x02).SetFanIndex(index).SetValue((byte)value);
            this.WriteAndRead(buffer);
        }
        #endregion
    }
}
