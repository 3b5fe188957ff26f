/*
 * Byte-sized choice between Random (0) and Alternating (1) colour order.
 */
using System;

namespace CyvaVan.Common.DevicesDefinitions.PlatinumDevices
{
	public enum PlatinumDeviceLedColorMode : byte
	{
		Random,
		Alternating
	}
}
