/*
 * Reads fields out of a raw input report from a pro device. Byte 0 holds the report status and the
 * payload starts at byte 1. The accessors read that payload as fan, temperature or LED strip
 * masks, scaled temperature and voltage readings, fan power and speed, version numbers, a device
 * id or a group index.
 */
using System;
using System.Linq;
using CyvaVan.Common;
using CyvaVan.Module.ProDevices.Common.FanDevice;

namespace CyvaVan.Module.ProDevices.Common
{
    internal class ProDeviceBufferDataBase
    {
        protected readonly byte[] inputBuffer;

        public ProDeviceBufferDataBase( byte[] inputBuffer )
        {
            this.inputBuffer = inputBuffer;
        }

        public ProDeviceFanStateCode[] GetFanMask()
        {
            return DoGetMask<ProDeviceFanStateCode>(6);
        }

        public ProDeviceTempStateCode[] GetTempMask()
        {
            return DoGetMask<ProDeviceTempStateCode>(4);
        }

        public double GetTempValue()
        {
            // Scales the raw value by 1/100, so 2345 gives 23.45.
            return GetUint16Value()/100.0;
        }

        public double GetVoltageValue()
        {
            // Scales the raw value by 1/1000, so 12000 gives 12.0.
            return GetUint16Value()/1000.0;
        }

        public byte GetFanPower()
        {
            return inputBuffer[1];
        }

        public ushort GetFanSpeed()
        {
            return GetUint16Value();
        }

        public byte GetByte( int index )
        {
            return inputBuffer[index];
        }

        public ThreePositionVersion GetThreePositionVersion()
        {
            return new ThreePositionVersion( inputBuffer[1], inputBuffer[2], inputBuffer[3] );
        }

        public TwoPositionVersion GetTwoPositionVersion()
        {
            return new TwoPositionVersion( inputBuffer[1], inputBuffer[2] );
        }

        public uint GetDeviceId()
        {
            // Packs bytes 1 to 4 with the most significant byte first, so 12h, 34h, 56h, 78h give
            // 12345678h. The first three bytes are combined in int arithmetic, at most 24 bits,
            // before the cast to uint and the final shift.
            return (uint) ( ( ( ( inputBuffer[1] << 8 ) + inputBuffer[2] ) << 8 ) + inputBuffer[3] ) << 8 |
                   inputBuffer[4];
        }

        public ProDeviceOutputReportStatus GetReportStatus()
        {
            return (ProDeviceOutputReportStatus) inputBuffer[0];
        }

        public byte GetGroupIndex()
        {
            return inputBuffer[1];
        }

        public ProDeviceLedStripStateCode[] GetLedStripMask()
        {
            return DoGetMask<ProDeviceLedStripStateCode>( 2 );
        }

        protected T[] DoGetMask<T>( int length ) where T : IConvertible
        {
            // Skips the status byte and takes up to length bytes, so a shorter buffer yields a
            // shorter array. The cast through object unboxes a byte, so T must be byte or an enum
            // whose underlying type is byte; any other T throws InvalidCastException.
            return
                inputBuffer.Skip( 1 ).Take( length )
                    .Select( b => (T) (object) b ).ToArray();
        }

        protected ushort GetUint16Value( int startIndex = 1 )
        {
            // Combines the bytes at startIndex and startIndex+1, passing the later byte to
            // CLinkUint16 first. The default startIndex of 1 reads the first two payload bytes.
            return new CLinkUint16( inputBuffer[startIndex + 1], inputBuffer[startIndex] ).ToUInt16();
        }
    }
}
