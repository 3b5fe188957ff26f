namespace CyvaVan.Module.Dram
{
    using System;
    using System.Threading.Tasks;
    using CyvaVan.Common.DevicesDefinitions.Dram;
    using CyvaVan.Common.DevicesDefinitions.CpuId;
    using CyvaVan.Common.Shared.Settings.Led;
    using CyvaVan.Module.Common;
    using CyvaVan.Module.Dram.Sync;

    /// <summary>
    /// Implements LED control for single LED type.
    /// </summary>
    internal class DramSingleLedDevice : DramLedDeviceBase
    {
        /// <summary>
        /// The brightness register.
        /// </summary>
        private const byte brightnessRegister = 0xA0;

        /// <summary>
        /// The led mode.
        /// </summary>
        private DramLedMode mode;

        /// <summary>
        /// The brightness.
        /// </summary>
        private byte brightness;

        /// <summary>
        /// Initializes a new instance of the <see cref="DramSingleLedDevice"/> class.
        /// </summary>
        /// <param name="sdk">Cpu id sdk instance.</param>
        /// <param name="spdIndex">SPD index.</param>
        /// <param name="address">Dram exact address.</param>
        /// <param name="orderIndex">The order index.</param>
        /// <param name="addressOrder">The address order.</param>
        /// <param name="slotsCount">The slots count.</param>
        internal DramSingleLedDevice(ICpuIdRemote sdk, int spdIndex, DramAddress address, byte orderIndex, byte addressOrder, byte slotsCount)
            : base(sdk, spdIndex, address, orderIndex, addressOrder, slotsCount)
        {
        }

        /// <summary>
        /// Gets the type of the led.
        /// </summary>
        /// <value>
        /// The type of the led.
        /// </value>
        public override DramLedType LedType => DramLedType.SingleColor;

        /// <summary>
        /// Sets the led.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="brightness">The brightness.</param>
        /// <param name="plateau">The plateau.</param>
        /// <param name="slope">The slope.</param>
        /// <param name="delayParams">The delay params.</param>
        /// <returns>Ongoing operation.</returns>
        public async Task SetLed(DramLedMode mode, byte brightness, byte plateau, byte slope, DramSyncDelayParameters delayParams)
        {
            // The settings are stored before the delay so that SyncLed and Delay see the new mode
            // and plateau even while this call is still waiting.
            this.mode = mode;
            this.brightness = brightness;
            this.plateau = plateau;
            this.slope = slope;

            // Delay only waits when the stored mode is not static, so it must run after the mode
            // is stored; a static write goes out at once.
            await this.Delay(delayParams);

            if (mode == DramLedMode.Static)
            {
                // Static mode writes just the brightness register; slope and plateau are stored
                // but not sent.
                this.WriteSMBus(brightnessRegister, this.ConvertBrightness(brightness));
            }
            else
            {
                // Pulse modes send register and value pairs in one write: slope to 0xA4, then
                // plateau to 0xA5.
                this.WriteSMBus(new byte[] { 0xA4, slope, 0xA5, plateau });
            }

            if (mode != DramLedMode.Static)
            {
                // The strobe is set up only after slope and plateau have been written, so the
                // pulse begins with the new timing.
                this.DefineUIStrobe();
            }
        }

        /// <inheritdoc/>
        public override void SyncLed()
        {
            base.SyncLed();

            // The plateau is rewritten after the base sync so that this module's pulse timing
            // holds after a resync; it uses the value from the last SetLed call.
            this.WriteSMBus(0xA5, this.plateau);
        }

        /// <inheritdoc/>
        public override async Task Delay(DramSyncDelayParameters parameters)
        {
            // Static mode has no pulse to line up, so the wait is skipped and the caller is not
            // held up.
            if (this.mode != DramLedMode.Static)
            {
                await base.Delay(parameters);
            }
        }

        /// <summary>
        /// Convert user brightness percentage to ds1412a register value.
        /// </summary>
        /// <param name="input">Input percentage.</param>
        /// <returns>Register value of brightness.</returns>
        private byte ConvertBrightness(int input)
        {
            // The scale is inverted: 100 percent gives 0 and 0 percent gives 63, and 50 gives 31
            // because the cast truncates 31.5. An input above 100 turns negative before the byte
            // cast, so callers are expected to pass 0 to 100.
            return (byte)(((100 - input) / 100d) * 63);
        }
    }
}
