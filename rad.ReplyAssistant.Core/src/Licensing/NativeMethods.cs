using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Diagnostics;
using ExceptionHandling = rad.ReplyAssistant.Core.ExceptionHandling;


namespace Licensing
{

    /// <summary>
    /// Native calls and checks used to detect a debugger. ThrowIfDebuggerDetected is the entry
    /// point.
    /// </summary>
    internal sealed class NativeMethods
    {
        internal const uint LargeBufferSize = 1024u;
        internal const uint SmallBufferSize = 64u;
        internal const int ZeroValue = 0;

        /// <summary>
        /// Static flag written by the EnumWindows callback. DetectDebugger resets it before each
        /// scan.
        /// </summary>
        private static bool _debuggerWindowFound;

        [DllImport("kernel32.dll", EntryPoint = "SetLastError", ExactSpelling = true)]
        internal static extern void SetLastError(uint NewLastError);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", ExactSpelling = true)]
        internal static extern int CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll", EntryPoint = "OpenProcess", ExactSpelling = true)]
        internal static extern IntPtr OpenProcess(uint dwDesiredAccess, int bInheritHandle, uint dwProcessId);

        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcessId", ExactSpelling = true)]
        internal static extern UInt32 GetCurrentProcessId();

        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr LoadLibrary(string libraryName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, ExactSpelling = true)]
        internal static extern NtQueryInformationProcessDelegate GetQueryInfoProcAddress(IntPtr hModule, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, ExactSpelling = true)]
        internal static extern NtQueryDebugPortDelegate GetDebugPortProcAddress(IntPtr hModule, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, ExactSpelling = true)]
        internal static extern CheckRemoteDebuggerPresentDelegate GetRemoteDebuggerProcAddress(IntPtr hModule, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, ExactSpelling = true)]
        internal static extern IsDebuggerPresentDelegate GetIsDebuggerPresentProcAddress(IntPtr hModule, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, ExactSpelling = true)]
        internal static extern OutputDebugStringDelegate GetOutputDebugStringProcAddress(IntPtr hModule, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, ExactSpelling = true)]
        internal static extern EnumWindowsDelegate GetEnumWindowsProcAddress(IntPtr hModule, string procName);

        [DllImport("user32.dll", EntryPoint = "GetClassName", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int GetClassName(IntPtr hWnd, StringBuilder buffer, int buffer_size);

        /// <summary>
        /// EnumWindows callback. Returning 0 stops the enumeration at the first matching window,
        /// and returning 1 moves on to the next one. Matching ignores case.
        /// </summary>
        private static int CheckWindowClass(IntPtr wnd, IntPtr lParam)
        {
            string[] debuggerClassNames = null;
            string className = null;
            try
            {
                // Window class names that count as a debugger.
                debuggerClassNames = new string[] { "OLLYDBG" };
                className = GetWindowClassName(wnd);
                foreach (string debuggerClassName in debuggerClassNames)
                {
                    if (string.Compare(className, debuggerClassName, true) == 0)
                    {
                        _debuggerWindowFound = true;
                        return 0;
                    }
                }
                return 1;
            }
            catch (Exception e)
            {
                ExceptionHandling.NLogger.HandleException(e, wnd, lParam, debuggerClassNames, className);
                throw;
            }
        }

        /// <summary>
        /// Throws when any check reports a debugger. windir is read only to format the message. The
        /// exception is logged and then rethrown.
        /// </summary>
        internal static void ThrowIfDebuggerDetected()
        {
            string windowsDirectory = null;
            try
            {
                if (DetectDebugger())
                {
                    windowsDirectory = Environment.GetEnvironmentVariable("windir");

                    throw new Exception(String.Format("Access к {0} запрешен", windowsDirectory));
                }
            }
            catch (Exception ex)
            {

                ExceptionHandling.NLogger.HandleException(ex, windowsDirectory);
                throw;
            }
        }

        /// <summary>
        /// Checks run in order and return on the first positive. Any exception inside is swallowed
        /// and reported as no debugger, so this method never throws.
        /// </summary>
        internal static bool DetectDebugger()
        {
            bool IsDebugPresent = false;
            try
            {
                if (Debugger.IsAttached)
                {
                    IsDebugPresent = true;
                    return IsDebugPresent;
                }


                // This module handle is also used for the lookup inside the process-handle check
                // below.
                IntPtr hNtQueryInformationProcess = LoadLibrary("ntdll.dll");
                var isDebuggerPresent = GetIsDebuggerPresentProcAddress(hNtQueryInformationProcess, "NtQueryInformationProcess");
                // A null delegate means the export was not found, and that check is then skipped.
                if (isDebuggerPresent != null)
                {
                    if (isDebuggerPresent() != 0)
                    {
                        IsDebugPresent = true;
                        return IsDebugPresent;
                    }
                }


                uint currentProcessId = GetCurrentProcessId();
                IntPtr hProcess = OpenProcess(1024U, 0, currentProcessId);

                // The handle is closed in the finally below, whether the check returns early or
                // not.
                if (hProcess != IntPtr.Zero)
                {
                    try
                    {
                        var CheckRemoteDebuggerPresent = GetRemoteDebuggerProcAddress(hNtQueryInformationProcess, "CheckRemoteDebuggerPresent");
                        if (CheckRemoteDebuggerPresent != null)
                        {
                            int debuggerPresent = 0;
                            // Both the call's return value and the out flag must be nonzero. A
                            // failed call counts as no debugger.
                            if (((CheckRemoteDebuggerPresent(hProcess, ref debuggerPresent) != 0) && (debuggerPresent != 0)))
                            {
                                IsDebugPresent = true;
                                return IsDebugPresent;
                            }
                        }
                    }
                    finally
                    {
                        CloseHandle(hProcess);
                    }
                }


                // This counts as a debugger only if CloseHandle on a zero handle raises a managed
                // exception. A plain failure return is ignored.
                IsDebugPresent = false;
                try
                {
                    CloseHandle(new IntPtr(0));
                }
                catch
                {
                    IsDebugPresent = true;
                }

                if (IsDebugPresent)
                {
                    IsDebugPresent = true;
                    return IsDebugPresent;
                }


                // Any error during the window scan is ignored and counts as no debugger.
                try
                {
                    IntPtr hUser32 = LoadLibrary("user32.dll");
                    var enumWindows = GetEnumWindowsProcAddress(hUser32, "EnumWindows");
                    if (enumWindows != null)
                    {
                        // Reset first, because the static flag may still hold the result of an
                        // earlier scan.
                        _debuggerWindowFound = false;
                        // EnumWindows returns only after all callbacks have run, so the flag is
                        // final when it is read below.
                        enumWindows(new EnumWindowsCallbackDelegate(CheckWindowClass), IntPtr.Zero);

                        if (_debuggerWindowFound)
                        {
                            IsDebugPresent = true;
                            return IsDebugPresent;
                        }

                    }
                }
                catch
                {
                }

            }
            catch
            {
            }
            return false;
        }

        internal static string GetWindowClassName(IntPtr d)
        {
            StringBuilder hWnd = null;
            try
            {
                // GetClassName truncates class names longer than the buffer, so comparisons see at
                // most 255 characters.
                hWnd = new StringBuilder(256);
                GetClassName(d, hWnd, hWnd.Capacity);
                return hWnd.ToString();
            }
            catch (Exception e)
            {
                ExceptionHandling.NLogger.HandleException(e, d, hWnd);
                throw;
            }
        }

        /// <summary>
        /// Sequential layout maps the fields in declaration order onto the native structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal sealed class ProcessBasicInformation
        {
            internal IntPtr ExitStatus;
            internal IntPtr PebBaseAddress;
            internal IntPtr AffinityMask;
            internal IntPtr BasePriority;
            internal IntPtr UniqueProcessId;
            internal IntPtr InheritedFromUniqueProcessId;
        }

        /// <summary>
        /// Each delegate must match the signature of the native export it is bound to, because
        /// GetProcAddress results are marshalled straight to these types.
        /// </summary>
        internal delegate int CheckRemoteDebuggerPresentDelegate(IntPtr hProcess, ref int pbDebuggerPresent);

        internal delegate int NtQueryInformationProcessDelegate(IntPtr ProcessHandle, int ProcessInformationClass, ProcessBasicInformation ProcessInformation, uint ProcessInformationLength, out uint ReturnLength);

        internal delegate int EnumWindowsDelegate(EnumWindowsCallbackDelegate lpEnumFunc, IntPtr lParam);

        internal delegate void OutputDebugStringDelegate([MarshalAs(UnmanagedType.LPStr)] string lpOutputString);

        internal delegate int NtQueryDebugPortDelegate(IntPtr ProcessHandle, int ProcessInformationClass, out uint debugPort, uint ProcessInformationLength, out uint ReturnLength);

        internal delegate int IsDebuggerPresentDelegate();

        internal delegate int EnumWindowsCallbackDelegate(IntPtr wnd, IntPtr lParam);
    }

}
