/*
 * Helpers shared by the packet builders for filling buffers, chunking lists and classifying fan
 * modes.
 */
using System;
using System.Collections.Generic;
using CyvaVan.Module.PlatinumDevices.Common.Enums;

namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
	internal static class PacketHelper
	{
		public static void Fill(byte[] data, byte value)
		{
			for (int i = 0; i < data.Length; i++)
				data[i] = value;
		}

		/// <summary>
		/// Yields consecutive copies of at most nSize items, with the last one shorter: 45 items
		/// with nSize 20 give 20, 20 and 5. An empty list yields nothing, and nSize must be
		/// positive or i never advances.
		/// </summary>
		public static IEnumerable<List<T>> SplitBySize<T>(List<T> locations, int nSize = 40)
		{
			for (int i = 0; i < locations.Count; i += nSize)
				yield return locations.GetRange(i, Math.Min(nSize, locations.Count - i));
		}

		/// <summary>
		/// True only for the four Default* curve modes.
		/// </summary>
		public static bool IsCurveMode(FanMode mode)
		{
			return   (mode == FanMode.DefaultUsingInternalTemp ) ||
					 (mode == FanMode.DefaultUsingExternalTemp ) || 
					 (mode == FanMode.DefaultCPUGPUInternalTemp) || 
					 (mode == FanMode.DefaultCPUGPUExternalTemp);

		}

	}
}
