namespace CyvaVan.LinkService.Service
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Threading;

    /// <summary>
    /// Holds the machine-wide mutex that programs sharing the SMBus take before each bus access.
    /// It is created while the service still has its full rights, open to everyone, so that
    /// programs of any user can take it.
    /// </summary>
    public class SMBusMutexContainer : IDisposable
    {
        /// <summary>
        /// The name the SMBus-sharing programs agree on.
        /// </summary>
        public const string MutexName = "Global\\Access_SMBUS.HTP.Method";

        private const uint TOKEN_ADJUST_PRIVILEGES = 0x0020;
        private const uint TOKEN_QUERY = 0x0008;

        private Mutex mutex;

        public SMBusMutexContainer()
        {
            var mutexSecurity = new MutexSecurity();
            mutexSecurity.AddAccessRule(new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow));
            bool createdNew;
            this.mutex = Environment.OSVersion.Platform == PlatformID.Win32NT
                ? new Mutex(false, MutexName, out createdNew, mutexSecurity)
                : new Mutex(false, MutexName, out createdNew);
        }

        /// <summary>
        /// Disables every privilege of the process token. They stay in the token, so code that
        /// needs one can enable it again.
        /// </summary>
        public void DowngradeRights()
        {
            // Only Windows tokens carry privileges.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }

            IntPtr token;
            if (!OpenProcessToken(GetCurrentProcess(), TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, out token))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            try
            {
                if (!AdjustTokenPrivileges(token, true, IntPtr.Zero, 0, IntPtr.Zero, IntPtr.Zero))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            finally
            {
                CloseHandle(token);
            }
        }

        public void Dispose()
        {
            if (this.mutex != null)
            {
                this.mutex.Dispose();
                this.mutex = null;
            }
        }

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, IntPtr newState, int bufferLength, IntPtr previousState, IntPtr returnLength);
    }
}
