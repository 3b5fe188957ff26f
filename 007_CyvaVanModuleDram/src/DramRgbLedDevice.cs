/*
 * Drives a memory module's RGB lighting by writing register/value byte pairs through the base
 * class's SMBus write. SetLedRgb stores the mode, colours and brightness, waits on the sync delay,
 * and then writes a frame whose layout depends on the mode. SetBlack zeroes seven colour slots.
 * After each Accept from the sensor visitor, CorrectBrightness uses the stored brightness and mode
 * to dim the module while it reports overheating and to restore it afterwards.
 */
namespace CyvaVan.Module.Dram
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using CyvaVan.Common.DevicesDefinitions;
    using CyvaVan.Common.DevicesDefinitions.Dram;
    using CyvaVan.Common.Shared.Communication;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.Led;
    using CyvaVan.Module.Common;
    using CyvaVan.Module.Dram.Sync;

    /// <summary>Dram Rgb Led Device class.</summary>
    internal class DramRgbLedDevice : DramLedDeviceBase
    {
        /// <summary>
        /// Colour slot i uses the register at base + 3i for each channel; for example, slot 2 maps
        /// to 0xB6, 0xB7 and 0xB8.
        /// </summary>
        private const byte redBaseRegister = 0xB0;
        private const byte greenBaseRegister = 0xB1;
        private const byte blueBaseRegister = 0xB2;
        private const byte shiftStepsRegister = 0xA7;
        /// <summary>
        /// Brightness is written as a numerator over the denominator register. Normal frames use a
        /// denominator of 100, while overheating writes 5 over 8.
        /// </summary>
        private const byte numeratorRegistry = 0xA9;
        private const byte denominatorRegistry = 0xAA;
        private const int overheatWaitMinutes = 10;

        // LED Mode
        private DramLedRgbMode mode = DramLedRgbMode.Off;

        // Led Colors
        private List<RgbColor> colors;

        // Led Brightness
        private byte brightness = 0;

        /// <summary>Initializes a new instance of the <see cref="DramRgbLedDevice"/> class.</summary>
        /// <param name="sdk">The SDK.</param>
        /// <param name="spdIndex">Index of the SPD.</param>
        /// <param name="address">The bus address.</param>
        /// <param name="orderIndex">Order index.</param>
        /// <param name="addressOrder">The physical address order index.</param>
        /// <param name="slotsCount">The slots count.</param>
        internal DramRgbLedDevice(ICpuIdRemote sdk, int spdIndex, DramAddress address, byte orderIndex, byte addressOrder, byte slotsCount)
            : base(sdk, spdIndex, address, orderIndex, addressOrder, slotsCount)
        {
        }

        /// <summary>Gets the type of the led.</summary>
        /// <value>The light type.</value>
        public override DramLedType LedType => DramLedType.Vengeance4RGB;

        /// <summary>The accept.</summary>
        /// <param name="visitor">The visitor.</param>
        /// <param name="isOverheated">Determines whether the sensor is overheated.</param>
        /// <returns>The <see cref="Task" />.</returns>
        public override async Task Accept(ISensorVisitor visitor, bool isOverheated)
        {
            // The base visit runs first, and brightness is then corrected using the same
            // overheating flag.
            await base.Accept(visitor, isOverheated);
            CorrectBrightness(isOverheated);
        }

        /// <summary>Sets the lighting to black.</summary>
        public void SetBlack()
        {
            // Seven slots times three channels, plus the closing 0xA4 pair, give 22 register/value
            // pairs, or 44 bytes. Slot 6 ends at blue register 0xC4.
            var data = new byte[(7 * 3 + 1) * 2];
            int index = 0;
            for (int i = 0; i < 7; i++)
            {
                data[index++] = (byte)(redBaseRegister + i * 3);
                data[index++] = 0; // Red
                data[index++] = (byte)(greenBaseRegister + i * 3);
                data[index++] = 0; // Green
                data[index++] = (byte)(blueBaseRegister + i * 3);
                data[index++] = 0; // Blue
            }
            data[index++] = 0xA4;
            data[index++] = 0;

            this.WriteSMBus(data);
        }
        
        /// <summary>Sets the led light red / green / blue and mode.</summary>
        /// <param name="mode">The led mode.</param>
        /// <param name="brightness">The brightness.</param>
        /// <param name="plateau">The Plateau.</param>
        /// <param name="slope">The slope.</param>
        /// <param name="colors">The colors.</param>
        /// <param name="delayParams">The Delay parameters.</param>
        public void SetLedRgb(DramLedRgbMode mode, byte brightness, byte plateau, byte slope, List<RgbColor> colors, DramSyncDelayParameters delayParams)
        {
            // The fields are assigned before Delay because Delay reads the new mode and skips
            // waiting for Off. Setting nextCheckTimestamp to -1 makes the next CorrectBrightness
            // check run at once.
            this.mode = mode;
            this.plateau = plateau;
            this.slope = slope;
            this.colors = colors;
            this.brightness = brightness;
            this.nextCheckTimestamp = -1;
            

            // Blocks the calling thread until the sync delay finishes.
            this.Delay(delayParams).GetAwaiter().GetResult();
            
            switch (mode)
            {
                case DramLedRgbMode.Off:
                    {
                        // The Off frame still writes the first colour and the brightness, so
                        // colors needs at least one entry. Its mode register 0xA6 receives index
                        // 0.
                        byte[] data = { 0xA4, 0, 0xB0, 0, 0xB1, 0, 0xB2, 0, 0xA9, 0, 0xAA, 100, 0xA6, 0 };
                        data[3] = colors[0].Red;
                        data[5] = colors[0].Green;
                        data[7] = colors[0].Blue;
                        data[9] = brightness;
                        data[13] = this.GetRgbModeIndex();
                        this.WriteSMBus(data);
                    }

                    break;

                case DramLedRgbMode.Static:
                case DramLedRgbMode.Behind:
                case DramLedRgbMode.Cascade:
                    {
                        // The frame has six fixed pairs (slope, plateau, shift steps, numerator,
                        // denominator and mode) plus three per colour. For example, two colours
                        // give 12 pairs, or 24 bytes, with shift steps set to 2.
                        var data = new byte[(6 + colors.Count * 3) * 2];
                        int index = 0;
                        data[index++] = 0xA4;
                        data[index++] = slope;
                        data[index++] = 0xA5;
                        data[index++] = plateau;
                        for (int i = 0; i < colors.Count; i++)
                        {
                            data[index++] = (byte)(redBaseRegister + i * 3);
                            data[index++] = colors[i].Red;
                            data[index++] = (byte)(greenBaseRegister + i * 3);
                            data[index++] = colors[i].Green;
                            data[index++] = (byte)(blueBaseRegister + i * 3);
                            data[index++] = colors[i].Blue;
                        }

                        data[index++] = shiftStepsRegister;
                        data[index++] = (byte)colors.Count;
                        data[index++] = numeratorRegistry;
                        data[index++] = brightness;
                        data[index++] = denominatorRegistry;
                        data[index++] = 100;
                        data[index++] = 0xA6;
                        data[index++] = this.GetRgbModeIndex();

                        this.WriteSMBus(data);
                    }
                    
                    break;
            }

            if (mode != DramLedRgbMode.Off)
            {
                this.DefineUIStrobe();
            }
        }

        /// <summary>Delays the asynchronous.</summary>
        /// <param name="parameters">The DramSyncDelayParameters.</param>
        /// <returns>The Task.</returns>
        public override async Task Delay(DramSyncDelayParameters parameters)
        {
            if (mode != DramLedRgbMode.Off)
            {
                await base.Delay(parameters);                
            }
        }

        // Overheat auto-correction
        private long nextCheckTimestamp = -1;
        /// <summary>
        /// nextCheckTimestamp encodes the state: -1 means not yet checked since SetLedRgb, 0 means
        /// normal brightness has been written, and a positive value is the tick count before which
        /// checks are suspended.
        /// </summary>
        private void CorrectBrightness(bool isOverheated)
        {
            long currentTicks = DateTime.Now.Ticks;
            if (currentTicks > nextCheckTimestamp)
            {
                // For example, brightness 70 gives 0.7, which exceeds 0.625, so it is dimmed;
                // brightness 62 gives 0.62 and is never dimmed. The dimmed ratio of 5/8 equals
                // that 0.625 limit.
                if (isOverheated && brightness / 100.0 > 0.625)
                {
                    // The dimmed ratio is written only on the first overheated check after a reset
                    // or a restore. When the wait expires and the module is still overheated, the
                    // 10-minute wait is simply re-armed.
                    if (nextCheckTimestamp <= 0)
                    {
                        byte[] data = { 0xA9, 5, 0xAA, 8, 0xA6, 0 };
                        data[5] = this.GetRgbModeIndex();
                        this.WriteSMBus(data);
                    }

                    nextCheckTimestamp = DateTime.Now.AddMinutes(overheatWaitMinutes).Ticks;
                    return;
                }

                // Restores the stored brightness once the module is no longer overheated and
                // brightness is not yet restored. A value of -1 also passes, so the first check
                // after SetLedRgb writes full brightness once.
                if (nextCheckTimestamp != 0)
                {
                    byte[] data = { 0xA9, 0, 0xAA, 100, 0xA6, 0 };
                    data[1] = this.brightness;
                    data[5] = this.GetRgbModeIndex();
                    this.WriteSMBus(data);

                    nextCheckTimestamp = 0;
                }
            }
        }

        private byte GetRgbModeIndex()
        {
            // A static effect with a single colour uses Off's index 0.
            if (this.mode == DramLedRgbMode.Static && this.colors.Count == 1)
            {
                return GetRgbModeIndex(DramLedRgbMode.Off);
            }
            return GetRgbModeIndex(this.mode);
        }

        private byte GetRgbModeIndex(DramLedRgbMode mode)
        {
            // Any mode not listed below also yields 0.
            byte modeIndex = 0;

            switch (mode)
            {
                case DramLedRgbMode.Off:
                    modeIndex = 0;
                    break;
                case DramLedRgbMode.Static:
                    modeIndex = 2;
                    break;
                case DramLedRgbMode.Behind:
                case DramLedRgbMode.Cascade:
                    modeIndex = 1;
                    break;
            }

            return modeIndex;
        }
    }
}
