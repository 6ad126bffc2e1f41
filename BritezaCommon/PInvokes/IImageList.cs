using System;
using System.Runtime.InteropServices;

namespace Briteza.Common.PInvokes.UndocumentedTypes
{
    /// <summary>
    /// The shell's image list (commoncontrols.h), up to GetIcon: the methods before it keep their places in the
    /// interface's table.
    /// </summary>
    [ComImport]
    [Guid("46EB5926-582E-4017-9FDF-E8998DAA0950")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IImageList
    {
        [PreserveSig]
        int Add(IntPtr image, IntPtr mask, ref int index);

        [PreserveSig]
        int ReplaceIcon(int index, IntPtr icon, ref int replacedIndex);

        [PreserveSig]
        int SetOverlayImage(int image, int overlay);

        [PreserveSig]
        int Replace(int index, IntPtr image, IntPtr mask);

        [PreserveSig]
        int AddMasked(IntPtr image, int maskColor, ref int index);

        [PreserveSig]
        int Draw(IntPtr drawParameters);

        [PreserveSig]
        int Remove(int index);

        [PreserveSig]
        int GetIcon(int index, int flags, ref IntPtr icon);
    }
}
