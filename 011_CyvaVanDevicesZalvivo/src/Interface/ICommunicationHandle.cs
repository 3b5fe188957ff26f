using System;
using System.Threading.Tasks;
using CyvaVan.Devices.Zalvivo.Core;

namespace CyvaVan.Devices.Zalvivo.Interface
{
    /// <summary>
    /// Represents common interface for work with zalvivo via I2C
    /// </summary>
    public interface ICommunicationHandle : IDisposable
    {
        /// <summary>
        /// Read data from the device
        /// </summary>
        /// <param name="command">Command to read</param>
        /// <param name="length">Expected read data length</param>
        /// <param name="withStatusReading">Turn on handling sensor status data from the response. Assume that sensor status data is returned as first byte. </param>
        /// <returns>Response from the device if there is no errors, otherwise - null</returns>
        Task<byte[]> ReadData(ZalvivoCommandCode command, int length, bool withStatusReading = false);
        /// <summary>
        /// Send data to the device
        /// </summary>
        /// <param name="command">Command to write</param>
        /// <param name="data">Data to write</param>
        /// <param name="withStatusReading">Turn on handling sensor status data from the response. Assume that sensor status data is returned as first byte.</param>
        Task WriteData(ZalvivoCommandCode command, byte[] data, bool withStatusReading = false);

        /// <summary>
        /// Read firmware version
        /// </summary>
        /// <returns>Firmware version if there is no errors, otherwise - null</returns>
        Task<string> ReadVersion();
    }
}
