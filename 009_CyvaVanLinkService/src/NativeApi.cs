/*
 * Declares P/Invoke signatures from user32 and kernel32 to find the foreground window and its
 * process, and to attach, allocate or free a console.
 */
using System;
using System.Runtime.InteropServices;

namespace CyvaVan.LinkService
{
    /// <summary>
    /// Window and console calls of user32/kernel32 used by the interactive (console) start.
    /// </summary>
    internal static class NativeApi
    {
        [DllImport("user32.dll")]
        internal static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Returns the thread id and writes the window's process id to the out parameter; that
        /// process id is what AttachConsole takes.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int processId);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool AttachConsole(int processId);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool AllocConsole();

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool FreeConsole();
    }
}
