using System.Diagnostics;

namespace CyvaVan.Core.Utils
{
	public static class OlderVersionsCheckerHelper
	{
		private const string ProcessName = "elmeteclink";

		/// <summary>
		/// Looks only at the first process with the matching name; the method returns inside the
		/// loop on that first one.
		/// </summary>
		public static bool IsOlderProcessRunning()
		{
			var currentVersion = Process.GetCurrentProcess().MainModule.FileVersionInfo;

			foreach (var otherProcess in Process.GetProcessesByName(ProcessName))
			{
				bool isOlder;
				try
				{
					isOlder = currentVersion.CompareVersions(otherProcess.MainModule.FileVersionInfo) > 0;
				}
				catch
				{
					// If the other process's module or version cannot be read or parsed, it is
					// treated as older.
					isOlder = true;
				}

				return isOlder;
			}

			return false;
		}

		private static int CompareVersions(this FileVersionInfo versionA, FileVersionInfo versionB)
		{
			var v1 = new System.Version(versionA.ProductVersion);
			var v2 = new System.Version(versionB.ProductVersion);

			return v1.CompareTo(v2);
		}
	}
}
