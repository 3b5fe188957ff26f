/*
 * Reports whether another process with the same name runs an older product version than this one.
 */
using System.Diagnostics;

namespace CyvaVan.Core.Utils
{
	public static class OlderVersionsCheckerHelper
	{
		private const string ProcessName = "elmeteclink";

		/// <summary>
		/// Looks at every other process with the matching name; the first older one found ends the
		/// search.
		/// </summary>
		public static bool IsOlderProcessRunning()
		{
			var currentProcess = Process.GetCurrentProcess();
			var currentVersion = currentProcess.MainModule.FileVersionInfo;

			foreach (var otherProcess in Process.GetProcessesByName(ProcessName))
			{
				// Skips the current process.
				if (otherProcess.Id == currentProcess.Id)
				{
					continue;
				}

				bool isOlder;
				try
				{
					// A positive result means the current version is newer, so the other process
					// is older.
					isOlder = currentVersion.CompareVersions(otherProcess.MainModule.FileVersionInfo) > 0;
				}
				catch
				{
					// When the other process's version cannot be read or parsed, it counts as
					// older.
					isOlder = true;
				}

				if (isOlder)
				{
					return true;
				}
			}

			return false;
		}

		private static int CompareVersions(this FileVersionInfo versionA, FileVersionInfo versionB)
		{
			// Parses ProductVersion as a dotted version number and compares it part by part.
			var v1 = new System.Version(versionA.ProductVersion);
			var v2 = new System.Version(versionB.ProductVersion);

			return v1.CompareTo(v2);
		}
	}
}
