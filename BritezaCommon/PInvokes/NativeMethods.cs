/*
 * Declares Win32 functions and constants from user32, kernel32, dwmapi, shell32 and shlwapi so
 * managed code can call them. Only the functions marked SetLastError keep the error code for
 * Marshal.GetLastWin32Error after a failure. Bool results are marshalled as 4-byte Win32 BOOL
 * values.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Briteza.Common.PInvokes.Kernel32Types;
using Briteza.Common.PInvokes.Shell32Types;
using Briteza.Common.PInvokes.UndocumentedTypes;

namespace Briteza.Common.PInvokes
{
    /// <summary>
    /// Win32 functions, declared as Windows has them; they run on Windows only.
    /// </summary>
    public static class NativeMethods
    {
        public const uint WmSyscommand = 0x0112;
        public const int ScRestore = 0xF120;
        /// <summary>
        /// Index for GetWindowLongPtr that reads the extended window style, which is then tested
        /// against WsExToolWindow.
        /// </summary>
        public const int GwlExstyle = -20;
        public const long WsExToolWindow = 0x00000080;
        /// <summary>
        /// Flag for GetAncestor that walks up to the root owner window.
        /// </summary>
        public const uint GetRootOwner = 3;

        /// <summary>
        /// Callback for EnumWindows and EnumChildWindows; returning false stops the enumeration and
        /// returning true continues it.
        /// </summary>
        public delegate bool EnumWindowsProc(IntPtr windowHandle, IntPtr parameter);

        // user32

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsIconic(IntPtr windowHandle);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWindow(IntPtr windowHandle);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWindowVisible(IntPtr windowHandle);

        /// <summary>
        /// Queues the message and returns without waiting for the window to handle it.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PostMessage(IntPtr windowHandle, uint message, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Waits at most timeout milliseconds for the window to answer; a zero return means the
        /// call failed or timed out, otherwise result holds the window's reply.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SendMessageTimeout(IntPtr windowHandle, uint message, IntPtr wParam, IntPtr lParam,
            User32Types.User32Types.SendMessageTimeoutFlags flags, uint timeout, out IntPtr result);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr windowHandle);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr GetWindowLongPtr(IntPtr windowHandle, int index);

        /// <summary>
        /// Bound to the GetClassLongPtr export, whatever its managed name.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetClassLongPtr", SetLastError = true)]
        public static extern IntPtr GetClassLong(IntPtr windowHandle, int index);

        [DllImport("user32.dll")]
        public static extern IntPtr GetAncestor(IntPtr windowHandle, uint flags);

        [DllImport("user32.dll")]
        public static extern IntPtr GetLastActivePopup(IntPtr windowHandle);

        /// <summary>
        /// Copies at most maxCount - 1 characters plus a terminator into the builder and returns
        /// the count copied, or zero on failure, so the builder's capacity must be at least
        /// maxCount.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GetClassName(IntPtr windowHandle, StringBuilder className, int maxCount);

        /// <summary>
        /// Same buffer rules as GetClassName, for the window's title text.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GetWindowTextW(IntPtr windowHandle, StringBuilder text, int maxCount);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EnumWindows(EnumWindowsProc callback, IntPtr parameter);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EnumChildWindows(IntPtr parentWindowHandle, EnumWindowsProc callback, IntPtr parameter);

        /// <summary>
        /// Returns the id of the thread that created the window and puts its process id in
        /// processId.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint GetWindowThreadProcessId(IntPtr windowHandle, out uint processId);

        /// <summary>
        /// Frees an icon handle; call it once for each icon handle the caller owns.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern int DestroyIcon(IntPtr iconHandle);

        // kernel32

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr OpenProcess(ProcessAccessFlags access, [MarshalAs(UnmanagedType.Bool)] bool inheritHandle, int processId);

        /// <summary>
        /// size goes in as the builder's capacity in characters and comes out as the length
        /// written, without the terminator.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool QueryFullProcessImageName(IntPtr processHandle, int flags, StringBuilder exeName, ref uint size);

        /// <summary>
        /// Each handle from OpenProcess needs one call here, or it stays open.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CloseHandle(IntPtr handle);

        // dwmapi

        [DllImport("dwmapi.dll")]
        public static extern int DwmGetWindowAttribute(IntPtr windowHandle, DwmApiTypes.WindowAttributes attribute, out uint value, int size);

        // shell32

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SHGetFileInfo(string path, uint fileAttributes, ref ShellFileInfo fileInfo, uint fileInfoSize, uint flags);

        /// <summary>
        /// Imported by ordinal 727, not by name; returns an HRESULT, S_OK on success, and sets
        /// result to the image list of the type asked for, such as SHIL_JUMBO.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "#727")]
        public static extern int SHGetImageList(int imageList, ref Guid interfaceId, ref IImageList result);

        // shlwapi

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int SHLoadIndirectString(string source, StringBuilder output, int outputSize, IntPtr reserved);
    }
}
