/*
 * Gathers Win32 constants used with NativeMethods, each in a class or enum named for the API or
 * header it belongs to.
 */
using System;

namespace Briteza.Common.PInvokes
{
    public static class HResults
    {
        public const int S_OK = 0;
    }

    public static class DwmApiTypes
    {
        public enum WindowAttributes
        {
            /// <summary>
            /// Passed to DwmGetWindowAttribute; a nonzero value back means the window is cloaked
            /// and so not shown.
            /// </summary>
            Cloaked = 14,
        }
    }

    public static class User32Constants
    {
        public enum WindowMessage : uint
        {
            /// <summary>
            /// Sent with ICON_BIG as wParam; the reply is the window's large icon handle, or zero
            /// when the window set none.
            /// </summary>
            WM_GETICON = 0x007F,
        }

        public enum IconType
        {
            ICON_BIG = 1,
        }

        public enum ClassLongIndex
        {
            /// <summary>
            /// Reads the class icon through GetClassLong.
            /// </summary>
            GCL_HICON = -14,
        }
    }

    public static class Shell32Constants
    {
        public enum SystemImageListType
        {
            SHIL_JUMBO = 4,
        }
    }

    public static class Comctl32Types
    {
        [Flags]
        public enum ImageListDrawFlags
        {
            ILD_TRANSPARENT = 0x00000001,
            ILD_IMAGE = 0x00000020,
        }
    }
}

namespace Briteza.Common.PInvokes.Kernel32Types
{
    [Flags]
    public enum ProcessAccessFlags : uint
    {
        QueryLimitedInformation = 0x00001000,
    }
}

namespace Briteza.Common.PInvokes.User32Types
{
    public static class User32Types
    {
        [Flags]
        public enum SendMessageTimeoutFlags : uint
        {
            SMTO_ABORTIFHUNG = 0x0002,
        }
    }
}
