/*
 * Gives the shared SMBus access and sensor reporting for one DRAM module with LEDs, addressed by
 * its SPD index and controller/slot address. When an SDK is given, the constructor reads the part
 * number and manufacturer and builds a display name, then makes a DeviceInstance from a serial
 * derived from the part number and the order index. Retrying reads and writes try up to ten times,
 * and the other variants try once. Accept sends the name and slot data from CollectData to the
 * visitor, and adds a one-time UI sync strobe whenever the sync helper allows it; SyncLed stamps
 * that strobe time and writes the stored slope.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Dram;
using CyvaVan.Common.Shared.DataSerialization.Dram;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Module.Common;
using CyvaVan.Module.Dram.Sync;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;

namespace CyvaVan.Module.Dram
{
    /// <summary>
    /// base class for Dram Led Device module
    /// </summary>
    internal abstract class DramLedDeviceBase
    {
        protected const byte smbusBaseAddress = 0xB0;
        /// <summary>
        /// Register numbers go as the first byte of a two-byte SMBus write; SyncLed sends the slope
        /// field to slopeIntervalRegister.
        /// </summary>
        protected const byte rgbOperationModeRegister = 0xA6;
        protected const byte platoIntervalRegister = 0xA5;
        protected const byte slopeIntervalRegister = 0xA4;
        protected readonly ICpuIdRemote sdk;
        protected readonly int spdIndex;
        protected readonly DramAddress address;
        protected readonly byte orderIndex;
        protected readonly byte addressOrder;
        protected readonly byte slotsCount;
        protected string partNumber;
        protected DeviceInstance deviceInstance;
        protected string deviceName;
        protected byte plateau;
        protected byte slope;
        /// <summary>
        /// DefineUIStrobe sets its Timestamp. While IsAllowed is true, the next CollectData reports
        /// that timestamp once and then clears the flag.
        /// </summary>
        protected DramUISyncHelper uiStrobeHelper;

        /// <summary>
        /// device instance
        /// </summary>
        public DeviceInstance DeviceInstance
        {
            get { return deviceInstance; }
        }

        /// <summary>
        /// patrt number
        /// </summary>
        public string PartNumber
        {
            get { return partNumber; }
        }

        /// <summary>
        /// dram module name
        /// </summary>
        public string DeviceName
        {
            get { return deviceName; }
        }

        /// <summary>
        /// device led type
        /// </summary>
        public abstract DramLedType LedType { get; }

        /// <summary>
        /// device order index
        /// </summary>
        public byte OrderIndex
        {
            get { return orderIndex; }
        }

        /// <summary>
        /// ctor
        /// </summary>
        protected DramLedDeviceBase(ICpuIdRemote sdk, int spdIndex, DramAddress address, byte orderIndex, byte addressOrder, byte slotsCount)
        {
            this.sdk = sdk;
            this.spdIndex = spdIndex;
            this.address = address;
            this.orderIndex = orderIndex;
            this.addressOrder = addressOrder;
            this.slotsCount = slotsCount;
            // Without an SDK, partNumber and deviceName stay null, and the serial below is derived
            // from that null part number.
            if (sdk != null)
            {
                partNumber = sdk.GetSPDModulePartNumber(spdIndex);
                deviceName = DramNameHelper.GetDramName(sdk.GetSPDModuleManufacturer(spdIndex), partNumber);
            }
            uiStrobeHelper = new DramUISyncHelper(true);
            // OrderIndex is part of the identity, so two modules with the same part number still
            // get different instances.
            deviceInstance = new DeviceInstance("dramled", "1b1c", DramNameHelper.GetDramSerial(partNumber), OrderIndex);
        }

        /// <summary>
        /// discovers sensors data
        /// </summary>
        public virtual async Task Accept(ISensorVisitor visitor, bool isOverheated)
        {
            // CollectData's list is turned into an array and handed to the visitor in a single
            // Visit call.
            visitor.Visit((await CollectData()).ToArray());
        }

        /// <summary>
        /// sync device led with saved parameters
        /// </summary>
        public virtual void SyncLed()
        {
            // Stamping before the write lets the next CollectData report this sync time, if the
            // helper currently allows a strobe.
            DefineUIStrobe();
            WriteSMBus(slopeIntervalRegister, slope);
        }

        public virtual async Task Delay(DramSyncDelayParameters parameters)
        {
            await DramSyncDelayHelper.Delay(parameters);
        }

        /// <summary>
        /// writes data to smbus avoiding routing issues
        /// </summary>
        protected bool WriteSMBus(byte register, byte value = 0x00)
        {
            // The loop stops at the first success, so there are at most ten writes; for example,
            // eight failures and then a success return true after nine calls.
            var tries = 10;
            while (tries-- > 0)
            {
                if (sdk.WriteSMBusMixedBytes((int)address.ControllerIndex, address.SlotAddress, new byte[] { register, value }))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// writes data to smbus avoiding routing issues
        /// </summary>
        protected bool WriteBatchSMBusWithoutRetries(List<byte> data)
        {
            // The whole list goes out as one write with no retry, and any failure is returned for
            // the caller to handle.
            if (sdk.WriteSMBusMixedBytes((int)address.ControllerIndex, address.SlotAddress, data.ToArray()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// writes data to smbus avoiding routing issues
        /// </summary>
        protected bool WriteSMBusWithoutRetries(byte register, byte value = 0x00)
        {
            // Single attempt; a failed write is reported only through the return value.
            if (sdk.WriteSMBusMixedBytes((int)address.ControllerIndex, address.SlotAddress, new byte[] { register, value }))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// writes data to smbus avoiding routing issues
        /// </summary>
        protected bool WriteSMBus(byte[] mixedData)
        {
            // Same ten-try limit as the two-byte form, but the caller builds the whole byte
            // sequence.
            var tries = 10;
            while (tries-- > 0)
            {
                if (sdk.WriteSMBusMixedBytes((int)address.ControllerIndex, address.SlotAddress, mixedData))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// reads data from smbus avoiding routing issues
        /// </summary>
        protected bool ReadSMBus(byte register, out byte value)
        {
            var tries = 10;
            while (tries-- > 0)
            {
                // The temporary is fresh for each attempt, and value is set only from a successful
                // read.
                byte tmpValue = 0x00;
                if (sdk.ReadSMBus((int)address.ControllerIndex, address.SlotAddress, register, ref tmpValue))
                {
                    value = tmpValue;
                    return true;
                }
            }
            // After ten failed reads value is 0x00, which cannot be told apart from a real zero,
            // so callers must check the return value.
            value = 0x00;
            return false;
        }

        /// <summary>
        /// reads data from smbus avoiding routing issues
        /// </summary>
        protected bool ReadSMBusWithoutRetries(byte register, out byte value)
        {
            byte tmpValue = 0x00;
            // One read attempt; on failure value is 0x00 and false is returned.
            if (sdk.ReadSMBus((int)address.ControllerIndex, address.SlotAddress, register, ref tmpValue))
            {
                value = tmpValue;
                return true;
            }
            value = 0x00;
            return false;
        }

        /// <summary>
        /// define ui strobe if connected to ui
        /// </summary>
        protected void DefineUIStrobe()
        {
            // Local time is stored; CollectData sends its Ticks as the UI sync strobe payload.
            uiStrobeHelper.Timestamp = DateTime.Now;
        }

        /// <summary>
        /// collects data from device
        /// </summary>
        protected virtual Task<List<DeviceCommunicationData>> CollectData()
        {
            // Name and slot position go out on every pass; the slot payload is two bytes,
            // addressOrder then slotsCount.
            var result = new List<DeviceCommunicationData>
            {
                new DeviceCommunicationData(DeviceInstance, DramPathTokenParser.Instance.CreateToken(DramSensorType.DeviceName, LedType), deviceName.ConvertToBytes()),
                new DeviceCommunicationData(DeviceInstance, DramPathTokenParser.Instance.CreateToken(DramSensorType.SlotIndex, LedType), new byte[]{ addressOrder, slotsCount })
            };
            if (uiStrobeHelper.IsAllowed)
            {
                // The strobe token takes its LED type from the part number through
                // MotherboardChipsetHelper, not from this device's LedType.
                result.Add(new DeviceCommunicationData(DeviceInstance, DramPathTokenParser.Instance.CreateToken(DramSensorType.UISyncStrobe, MotherboardChipsetHelper.GetLedType(PartNumber)), uiStrobeHelper.Timestamp.Ticks.ConvertToBytes()));
                // Clearing the flag makes each allowance produce one strobe report only.
                uiStrobeHelper.IsAllowed = false;
            }
            // The task is already complete; derived overrides can call this and add entries to the
            // list.
            return Task.FromResult(result);
        }
    }
}
