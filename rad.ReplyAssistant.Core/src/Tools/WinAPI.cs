/*
 * Declares P/Invoke bindings to user32 and kernel32 for reading clipboard memory, moving focus and
 * activation, and identifying windows by class name, control ID and module path.
 */
using System;
using System.Runtime.InteropServices;

namespace rad.ReplyAssistant.Core.Tools
{
    public static class WinAPI
    {
        /// <summary>
        /// SetLastError lets a caller read the Win32 error with Marshal.GetLastWin32Error after a
        /// false result.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern Boolean CloseClipboard();

        /// <summary>
        /// The clipboard must already be open; the result is IntPtr.Zero on failure, and the handle
        /// stays owned by the clipboard.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetClipboardData(UInt32 uFormat);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        public static extern UIntPtr GlobalSize(IntPtr hMem);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern Boolean OpenClipboard(IntPtr hWndNewOwner);

        [DllImport("user32.dll")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetFocus();

        /// <summary>
        /// The builder needs at least nMaxCount capacity, terminator included; the result is the
        /// number of characters copied, 0 on failure.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetClassName(IntPtr hWnd, System.Text.StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll")]
        public static extern int GetDlgCtrlID(IntPtr hwndCtl);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Gives the path of the module that created the window; only windows of the calling
        /// process are answered. The result is the number of characters copied, 0 on failure.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint GetWindowModuleFileName(IntPtr hwnd, System.Text.StringBuilder lpszFileName, int cchFileNameMax);

        [DllImport("user32.dll")]
        public static extern IntPtr SetActiveWindow(IntPtr hWnd);
    }
}
