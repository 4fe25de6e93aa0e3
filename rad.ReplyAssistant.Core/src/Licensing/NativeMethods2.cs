using System;
using System.Runtime.InteropServices;

namespace Licensing
{
	/// <summary>
	/// The named kernel event NativeEventHandle waits on. Windows only: elsewhere kernel32 is
	/// missing, the call throws, and the check that uses it counts as failed.
	/// </summary>
	internal static class NativeMethods2
	{
		private const uint WaitFailed = 0xFFFFFFFF;

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern IntPtr CreateEvent(IntPtr eventAttributes, int manualReset, int initialState, string name);

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern uint WaitForSingleObject(IntPtr handle, uint milliseconds);

		/// <summary>
		/// Waits up to timeout ms; result is the wait code. False when the wait itself failed.
		/// </summary>
		internal static bool TryWait(IntPtr handle, int timeout, out int result)
		{
			uint code = WaitForSingleObject(handle, (uint)timeout);
			result = (int)code;
			return code != WaitFailed;
		}
	}

	/// <summary>
	/// The debugger check of the licence check (DataRecord.ComputeStatus).
	/// </summary>
	internal static class NativeMethods3
	{
		/// <summary>
		/// The checks of NativeMethods call Windows. Where they cannot run, a debugger counts as
		/// found, so the licence check fails closed.
		/// </summary>
		internal static bool IsDebuggerDetected()
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				return true;
			}
			return NativeMethods.DetectDebugger();
		}
	}
}
