/*
 * Turns device bytes into display text. A packed firmware version byte and a revision become a
 * dotted version string. A byte array becomes a hex dump in rows of 16, shortened when it ends in
 * a run of 0x00 or 0xFF bytes.
 */
using System;
using System.Text;

namespace CyvaVan.Module.PlatinumDevices.Common.Classes
{
	internal class FormatHelper
	{
		public static int GetMajorFWVersion(byte version)
		{
			// The high nibble is the major number: 0x23 & 0xF0 = 0x20, and dividing by 16 gives 2.
			return (version & 0xF0) / 16;
		}

		public static int GetMinorFWVersion(byte version)
		{
			return (version & 0x0F);
		}

		public static string FormatFirmwareVersion(byte version, byte rev)
		{
			// Version 0x23 with rev 7 yields "2.03.07", with the minor and revision parts padded
			// to two digits.
			return $"{GetMajorFWVersion(version):D1}.{GetMinorFWVersion(version):D2}.{rev:D2}";
		}

		public static string BytesToString(byte[] data)
		{
			var sb = new StringBuilder();

			int start;
			int end;
			bool isSkinningPacket = BytesCanBeSkinning(data, out start, out end);

			// start comes from BytesCanBeSkinning and is the first index of a run of 0x00 or 0xFF
			// that ends at the second-to-last byte. For 10 00 00 00 7F, start is 1 and the output
			// is [0x10]-...-[0x7F].
			if (isSkinningPacket)
			{
				for (int i = 0; i < start; i++)
				{
					if ((i % 16 == 0) && ( i < start))
						sb.Append(Environment.NewLine);

					sb.AppendFormat("[0x{0:X2}]-", data[i]);
				}
				sb.Append("...");
				sb.AppendFormat("-[0x{0:X2}]", data[data.Length-1]);

			}
			else
			{
				for (int i = 0; i < data.Length; i++)
				{
					if ((i % 16 == 0) && (i < data.Length - 1))
						sb.Append(Environment.NewLine);

					sb.AppendFormat("[0x{0:X2}]-", data[i]);
				}
			}


			var result = sb.ToString();
			if (result.EndsWith("-"))
			{
				result = result.Substring(0, result.Length - 1);
			}
			return result;
		}

		static private bool BytesCanBeSkinning(byte[] data, out int start, out int end)
		{
			bool result = false;

			start = end = data.Length - 2; 


			var lastData = data[end];

			bool isSkinning = lastData == (byte)0x00 || lastData == (byte)0xff;
			for (int i = data.Length - 3; i >= 0; i--)
			{
				if (isSkinning)
				{
					if (data[i] == lastData)
					{
						result = true;
						start = i;
					}
					else
					{
						isSkinning = false;
						break;
					}
				}
			}

			return result;
		}
	}
}
