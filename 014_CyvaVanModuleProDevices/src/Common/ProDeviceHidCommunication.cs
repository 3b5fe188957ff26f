/*
 * Wraps a HidSharp device as a read and write channel. OpenConnection has to succeed before reads
 * or writes work, and failures come back as false or null instead of exceptions.
 */
using CyvaVan.Common.Shared.Communication;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Common
{
	internal class ProDeviceHidCommunication : IHidCommunication
	{
		private readonly HidDevice hidDevice;
		private HidStream hidStream;

		public ProDeviceHidCommunication( HidDevice hidDevice )
		{
			this.hidDevice = hidDevice;

		}

		public bool OpenConnection()
		{
			try
			{
				hidStream = hidDevice.Open();
				// Reads and writes time out after 500 ms, and a timeout shows up as null from
				// ReadData or false from WriteData.
				hidStream.WriteTimeout = 500;
				hidStream.ReadTimeout = 500;
			}
			catch (System.Exception)
			{
				return false;
			}

            return true;
		}

		public bool CloseConnection()
		{
			// The stream reference is cleared here, so a second call does nothing.
			if( hidStream != null )
			{
				hidStream.Close();
				hidStream = null;
			}

		    return true;
		}

		public byte[] ReadData()
		{
            try
            {
			    // Before OpenConnection the stream is null; the resulting exception is caught and
			    // null is returned.
			    return hidStream.Read();
            }
            catch (System.Exception)
            {
                return null;
			}
		}

		public bool WriteData( byte[] data )
		{
			try
			{
				hidStream.Write(data);
			}
			catch (System.Exception)
			{
				return false;
			}

            return true;
		}

	    public void Dispose()
	    {
		    if( hidStream != null )
		    {
			    hidStream.Dispose();
		    }
	    }
	}
}
