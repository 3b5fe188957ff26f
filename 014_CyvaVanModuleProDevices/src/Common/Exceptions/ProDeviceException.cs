/*
 * Defines the module's exception type and a subclass that turns a device report status into a
 * message showing the status in hexadecimal, followed by "h" and the status's description text.
 */
using System;
using CyvaVan.Common;

namespace CyvaVan.Module.ProDevices.Common.Exceptions
{
	internal class ProDeviceException : Exception
	{
		public ProDeviceException()
		{
		}

		public ProDeviceException( string message ) : base( message )
		{
		}

		public ProDeviceException( string message, Exception innerException ) : base( message, innerException )
		{
		}
	}

	internal class ProDeviceStatusCodeException : ProDeviceException
	{
		private readonly ProDeviceOutputReportStatus status;

		public ProDeviceStatusCodeException( ProDeviceOutputReportStatus status )
		{
			this.status = status;
		}

		/// <summary>
		/// The text is built from the stored status on every read, because the status constructor
		/// passes no message to the base class.
		/// </summary>
		public override string Message
		{
			get { return string.Format( "Status code is {0:X}h ({1})", status, status.GetDescription() ); }
		}
	}
}
