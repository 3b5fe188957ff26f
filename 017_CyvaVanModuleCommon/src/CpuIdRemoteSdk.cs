/*
 * Adapts a WCF client for a separate hardware-query service to the ICpuIdRemote interface. Every
 * remote call first passes through TryInitClient, which creates or opens the channel at most once
 * per 900 ms window, and then forwards its arguments unchanged. The sensor and device class
 * numbers and the IsDefined checks are answered locally from CpuIdDefaults without touching the
 * service. Plain queries let channel exceptions reach the caller, while the SMBus, refresh and
 * release calls turn communication, invalid-operation and timeout failures into a false result.
 */
using System;
using System.ServiceModel;
using System.Threading;
using CyvaVan.Module.Common.CpuIdRemote.Defaults;

namespace CyvaVan.Module.Common
{
    class CpuIdRemoteSdk : ICpuIdRemote, IDisposable
    {
        /// <summary>
        /// Per-instance channel; null until the first TryInitClient and again after Dispose.
        /// </summary>
        private CpuIdRemote.CpuIdRemoteClient client;
        private bool disposed;
        /// <summary>
        /// Length of the window after a successful open during which TryInitClient reuses the
        /// current client without looking at its state.
        /// </summary>
        private static int validityPeriodMs = 900;
        /// <summary>
        /// Static like timestamp, so the window and the lock are shared by every instance of this
        /// class, though each instance owns its own client.
        /// </summary>
        private static SemaphoreSlim internalSemaphore = new SemaphoreSlim(1);
        private static DateTime timestamp = DateTime.MinValue;

        /// <summary>
        /// Source of the class numbers and IsDefined answers below; none of them needs a
        /// connection.
        /// </summary>
        private readonly ICpuIdDefaults cpuIdDefaults = new CpuIdDefaults();

        public int SensorClassFan { get { return cpuIdDefaults.SensorClassFan; } }

        public int SensorClassFanPwm { get { return cpuIdDefaults.SensorClassFanPwm; } }

        public int SensorClassTemperature { get { return cpuIdDefaults.SensorClassTemperature; } }

        public int SensorClassVoltage { get { return cpuIdDefaults.SensorClassVoltage; } }

        public int SensorClassUtilization { get { return cpuIdDefaults.SensorClassUtilization; } }

        public int SensorClassLevel { get { return cpuIdDefaults.SensorClassLevel; } }

        public uint ClassDeviceProcessor { get { return cpuIdDefaults.ClassDeviceProcessor; } }

        public uint ClassDeviceDrive { get { return cpuIdDefaults.ClassDeviceDrive; } }

        public uint ClassDeviceMainboard { get { return cpuIdDefaults.ClassDeviceMainboard; } }

        public uint ClassDeviceBattery { get { return cpuIdDefaults.ClassDeviceBattery; } }

        public uint ClassDeviceDisplayAdapter { get { return cpuIdDefaults.ClassDeviceDisplayAdapter; } }

        public uint ClassDeviceMemoryModule { get { return cpuIdDefaults.ClassDeviceMemoryModule; } }

        /// <summary>
        /// Each overload forwards to the matching CpuIdDefaults overload, so the argument's static
        /// type picks which check runs; an int literal goes to the int one.
        /// </summary>
        public bool IsDefined(float value) { return cpuIdDefaults.IsDefined(value); }

        public bool IsDefined(double value) { return cpuIdDefaults.IsDefined(value); }

        public bool IsDefined(int value) { return cpuIdDefaults.IsDefined(value); }

        public bool IsDefined(uint value) { return cpuIdDefaults.IsDefined(value); }

        public bool IsDefined(short value) { return cpuIdDefaults.IsDefined(value); }

        public bool IsDefined(ushort value) { return cpuIdDefaults.IsDefined(value); }

        public bool IsDefined(sbyte value) { return cpuIdDefaults.IsDefined(value); }

        public bool IsDefined(byte value) { return cpuIdDefaults.IsDefined(value); }

        #region Implementation of IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path touches the client; the disposed flag makes repeated calls
        /// return at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing && client != null)
            {
                // Close on a faulted WCF channel throws, so a faulted client is aborted instead;
                // any other state gets an orderly Close.
                if (client.State == CommunicationState.Faulted)
                {
                    client.Abort();
                }
                else
                {
                    client.Close();
                }
                client = null;
            }

            disposed = true;
        }
        #endregion

        /// <summary>
        /// Double-checked refresh: the unlocked test lets calls inside the window skip the
        /// semaphore, and the repeat test under the lock stops threads queued behind the first from
        /// reopening. E.g. opened at t=0, a call at t=500 ms uses the client as it is, even if it
        /// faulted since; a call at t=1000 ms replaces a faulted client, opens it unless it is
        /// Opened or Opening, and stamps t=1000.
        /// </summary>
        private void TryInitClient()
        {
            if (DateTime.UtcNow - timestamp > TimeSpan.FromMilliseconds(validityPeriodMs))
            {
                internalSemaphore.Wait();
                try
                {
                    if (DateTime.UtcNow - timestamp > TimeSpan.FromMilliseconds(validityPeriodMs))
                    {
                        if (client == null || client.State == CommunicationState.Faulted)
                        {
                            client = new CpuIdRemote.CpuIdRemoteClient();
                        }

                        if (client.State != CommunicationState.Opened && client.State != CommunicationState.Opening)
                        {
                            // If Open throws, timestamp keeps its old value, so the next call
                            // tries again; the finally still frees the semaphore.
                            client.Open();
                        }

                        timestamp = DateTime.UtcNow;
                    }
                }
                finally
                {
                    internalSemaphore.Release();
                }
            }
        }

        /// <summary>
        /// This and the other plain queries down to GetSPDModuleSerialNumber do no error handling:
        /// channel failures and service faults reach the caller as exceptions. IsAlive in the
        /// provider catches them for the northbridge query.
        /// </summary>
        public int GetDeviceClass(int deviceIndex)
        {
            TryInitClient();
            return client.GetDeviceClass(deviceIndex);
        }

        public string GetDeviceName(int deviceIndex)
        {
            TryInitClient();
            return client.GetDeviceName(deviceIndex);
        }

        public int GetDisplayAdapterID(int adapterIndex)
        {
            TryInitClient();
            return client.GetDisplayAdapterID(adapterIndex);
        }

        public string GetDisplayAdapterName(int adapterIndex)
        {
            TryInitClient();
            return client.GetDisplayAdapterName(adapterIndex);
        }

        public float GetMemoryCASLatency()
        {
            TryInitClient();
            return client.GetMemoryCASLatency();
        }

        public float GetMemoryClockFrequency()
        {
            TryInitClient();
            return client.GetMemoryClockFrequency();
        }

        public int GetMemoryCommandRate()
        {
            TryInitClient();
            return client.GetMemoryCommandRate();
        }

        public int GetMemoryRASPrecharge()
        {
            TryInitClient();
            return client.GetMemoryRASPrecharge();
        }

        public int GetMemoryRAStoCASDelay()
        {
            TryInitClient();
            return client.GetMemoryRAStoCASDelay();
        }

        public void GetMemorySlotsConfig(ref int _nbslots, ref int _nbusedslots, ref long _slotmap, ref int _maxmodulesize)
        {
            TryInitClient();
            client.GetMemorySlotsConfig(ref _nbslots, ref _nbusedslots, ref _slotmap, ref _maxmodulesize);
        }

        public int GetMemoryTRAS()
        {
            TryInitClient();
            return client.GetMemoryTRAS();
        }

        public string GetNorthBridgeModel()
        {
            TryInitClient();
            return client.GetNorthBridgeModel();
        }

        public int GetNumberOfDevices()
        {
            TryInitClient();
            return client.GetNumberOfDevices();
        }

        public int GetNumberOfDisplayAdapter()
        {
            TryInitClient();
            return client.GetNumberOfDisplayAdapter();
        }

        public int GetNumberOfSensors(int _device_index, int _sensor_class)
        {
            TryInitClient();
            return client.GetNumberOfSensors(_device_index, _sensor_class);
        }

        public int GetNumberOfSPDModules()
        {
            TryInitClient();
            return client.GetNumberOfSPDModules();
        }

        public string GetProcessorCodeName(int _index)
        {
            TryInitClient();
            return client.GetProcessorCodeName(_index);
        }

        public uint GetProcessorID(int _index)
        {
            TryInitClient();
            return client.GetProcessorID(_index);
        }

        /// <summary>
        /// The sensor id, name, raw value, value and its range come back through the ref arguments;
        /// the bool is the service's own answer.
        /// </summary>
        public bool GetSensorInfos(int _device_index, int _sensor_index, int _sensor_class, ref int _sensor_id, ref string _szName, ref int _raw_value, ref float _value, ref float _min_value, ref float _max_value)
        {
            TryInitClient();
            return client.GetSensorInfos(_device_index, _sensor_index, _sensor_class, ref _sensor_id, ref _szName, ref _raw_value, ref _value, ref _min_value, ref _max_value);
        }

        public string GetSouthBridgeModel()
        {
            TryInitClient();
            return client.GetSouthBridgeModel();
        }

        public string GetSPDModuleManufacturer(int _spd_index)
        {
            TryInitClient();
            return client.GetSPDModuleManufacturer(_spd_index);
        }

        public string GetSPDModulePartNumber(int _spd_index)
        {
            TryInitClient();
            return client.GetSPDModulePartNumber(_spd_index);
        }

        public string GetSPDModuleSerialNumber(int _spd_index)
        {
            TryInitClient();
            return client.GetSPDModuleSerialNumber(_spd_index);
        }

        /// <summary>
        /// Unlike the plain queries, channel failures here do not throw. _pValue is set to 0 so the
        /// caller never sees the byte it passed in next to a false result; other exception types
        /// are rethrown.
        /// </summary>
        public bool ReadSMBus(int _smb_controller, byte _address, uint _reg, ref byte _pValue)
        {
            try
            {
                TryInitClient();
                return client.ReadSMBus(_smb_controller, _address, _reg, ref _pValue);
            }
            catch (Exception ex)
            {
                if (ex is CommunicationException || ex is InvalidOperationException || ex is TimeoutException)
                {
                    _pValue = 0;
                    return false;
                }
                throw;
            }
        }

        /// <summary>
        /// Any result of the service call is discarded; true only means the call completed without
        /// throwing.
        /// </summary>
        public bool RefreshInformation()
        {
            try
            {
                TryInitClient();
                client.RefreshInformation();
                return true;
            }
            catch (Exception ex)
            {
                if (ex is CommunicationException || ex is InvalidOperationException || ex is TimeoutException)
                {
                    return false;
                }
                throw;
            }
        }

        /// <summary>
        /// May create and open a channel just to deliver Release. StopRemoteService ignores a false
        /// result here and kills the process only when an exception escapes.
        /// </summary>
        public bool ReleaseRemoteSdk()
        {
            try
            {
                TryInitClient();
                client.Release();
                return true;
            }
            catch (Exception ex)
            {
                if (ex is CommunicationException || ex is InvalidOperationException || ex is TimeoutException)
                {
                    return false;
                }
                throw;
            }
        }

        /// <summary>
        /// Same failure handling as ReadSMBus, with no ref value to reset.
        /// </summary>
        public bool WriteSMBus(int _smb_controller, byte _address, uint _reg, byte _value)
        {
            try
            {
                TryInitClient();
                return client.WriteSMBus(_smb_controller, _address, _reg, _value);
            }
            catch (Exception ex)
            {
                if (ex is CommunicationException || ex is InvalidOperationException || ex is TimeoutException)
                {
                    return false;
                }
                throw;
            }
        }

        public bool WriteSMBusMixedBytes(int _smb_controller, byte _address, byte[] _mixedData)
        {
            try
            {
                TryInitClient();
                return client.WriteSMBusMixedBytes(_smb_controller, _address, _mixedData);
            }
            catch (Exception ex)
            {
                if (ex is CommunicationException || ex is InvalidOperationException || ex is TimeoutException)
                {
                    return false;
                }
                throw;
            }
        }

        /// <summary>
        /// retries and delay are only forwarded; this side makes one call and does no retrying of
        /// its own.
        /// </summary>
        public bool WriteSMBusWithRetries(int smb_controller, byte address, uint reg, byte[] data, int retries, int delay)
        {
            try
            {
                TryInitClient();
                return client.WriteSMBusWithRetries(smb_controller, address, reg, data, retries, delay);
            }
            catch (Exception ex)
            {
                if (ex is CommunicationException || ex is InvalidOperationException || ex is TimeoutException)
                {
                    return false;
                }
                throw;
            }
        }
    }
}
