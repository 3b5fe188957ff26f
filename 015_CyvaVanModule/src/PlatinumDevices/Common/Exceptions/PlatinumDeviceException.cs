/*
 * Exception types for device communication: a base type with the standard constructors, a checksum
 * subtype, and a status subtype that carries the status the device reported.
 */
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using System;
using System.Runtime.Serialization;

namespace CyvaVan.Module.PlatinumDevices.Common.Exceptions
{
	public class PlatinumDeviceException : Exception
	{
		public PlatinumDeviceException()
		{
		}

		public PlatinumDeviceException(string message) : base(message)
		{
		}

		public PlatinumDeviceException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected PlatinumDeviceException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}

	public class PlatinumDeviceChecksumException : PlatinumDeviceException
	{
		public PlatinumDeviceChecksumException(string message) : base(message)
		{
		}
	}

	public class PlatinumDeviceStatusException : PlatinumDeviceException
	{
		public PacketStatus Status { get; set; }

		public PlatinumDeviceStatusException(PacketStatus status)
		{
			Status = status;
		}
		public PlatinumDeviceStatusException(PacketStatus status, string message) : base(message)
		{
			Status = status;
		}

		/// <summary>
		/// Shows the raw status byte in two-digit hex followed by its enum name. The message passed
		/// to the constructor is not included.
		/// </summary>
		public override string ToString()
		{
			return $"Device response contains an unsuccessful status 0x{(byte)Status:X2} ({Status.ToString()}).";
		}
	}
}
