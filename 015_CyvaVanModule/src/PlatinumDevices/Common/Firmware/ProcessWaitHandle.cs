/*
 * Wraps an existing native wait handle so it can be waited on through WaitHandle. The IntPtr form
 * does not take ownership of the handle.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Threading;

namespace CyvaVan.Module.PlatinumDevices.Common.Firmware
{
	public class ProcessWaitHandle : WaitHandle
	{
		public ProcessWaitHandle(SafeWaitHandle aProcHandle)
		{
			base.SafeWaitHandle = aProcHandle;
		}

		public ProcessWaitHandle(IntPtr aProcHandle)
		{
			base.SafeWaitHandle = new SafeWaitHandle(aProcHandle, false);
		}
	}
}
