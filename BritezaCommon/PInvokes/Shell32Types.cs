/*
 * Holds a flag for SHGetFileInfo and the managed layout of the SHFILEINFOW structure that the call
 * fills in.
 */
using System;
using System.Runtime.InteropServices;

namespace Briteza.Common.PInvokes.Shell32Types
{
    public static class Shell32Types
    {
        [Flags]
        public enum FileInfoFlags : uint
        {
            SHGFI_SYSICONINDEX = 0x000004000,
        }
    }

    /// <summary>
    /// SHFILEINFOW.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ShellFileInfo
    {
        public IntPtr hIcon;
        /// <summary>
        /// Receives the system image list index when SHGFI_SYSICONINDEX is among the flags.
        /// </summary>
        public int iIcon;
        public uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }
}
