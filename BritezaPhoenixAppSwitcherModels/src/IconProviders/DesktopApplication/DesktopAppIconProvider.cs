/*
 * Produces frozen WPF images for ordinary desktop programs, either from a live window or from an
 * executable file on disk. The window route asks the window for its large icon, falls back to the
 * window class icon, and converts the handle through the base class. The file route looks the file
 * up in the shell's jumbo-size system image list, copies that icon into a bitmap and destroys the
 * icon handle. Both methods return null on bad input or any exception, logging the exception at
 * trace level.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Briteza.Common.Logging;
using Briteza.Common.PInvokes;
using Briteza.Common.PInvokes.Shell32Types;
using Briteza.Common.PInvokes.UndocumentedTypes;
using Briteza.Common.PInvokes.User32Types;

namespace Briteza.Phoenix.AppSwitcher.Models.IconProviders.DesktopApplication
{
    public class DesktopAppIconProvider : IconProviderBase
    {
        private const string ClassId = nameof(DesktopAppIconProvider);
        public DesktopAppIconProvider(ILog logger) : base(logger) { }

        public override ImageSource GetIconFromWindow(IntPtr windowHandle)
        {
            try
            {
                if (windowHandle == IntPtr.Zero)
                    return null;
                
                // WM_GETICON is sent with a 150 ms timeout and SMTO_ABORTIFHUNG so a hung window
                // cannot stall the caller; a zero return (timeout or failure) or a zero icon
                // handle both fall back to the class icon (GCL_HICON). A zero class icon reaches
                // CreateImageSource, which returns null.
                if (NativeMethods.SendMessageTimeout(
                        windowHandle,
                        (uint)User32Constants.WindowMessage.WM_GETICON,
                        (IntPtr) User32Constants.IconType.ICON_BIG,
                        IntPtr.Zero,
                        User32Types.SendMessageTimeoutFlags.SMTO_ABORTIFHUNG,
                        150,
                        out var iconHandle) == IntPtr.Zero || iconHandle == IntPtr.Zero)
                    iconHandle = NativeMethods.GetClassLong(windowHandle, (int)User32Constants.ClassLongIndex.GCL_HICON);

                return CreateImageSource(iconHandle);
            }
            catch (Exception ex)
            {
                Logger.TraceCallerData(ClassId, $"Error getting icon from window: {windowHandle}\n{ex}");
            }

            return null;
        }

        public override ImageSource GetIconFromExecutable(string executableFilePath)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(executableFilePath) || !File.Exists(executableFilePath))
                    return null;

                var shellFileInfo = new ShellFileInfo();
                // SHGFI_SYSICONINDEX makes SHGetFileInfo fill iIcon with the file's index in the
                // system image list rather than returning an icon handle.
                NativeMethods.SHGetFileInfo(
                    executableFilePath,
                    0,
                    ref shellFileInfo,
                    (uint)Marshal.SizeOf(shellFileInfo),
                    (uint)Shell32Types.FileInfoFlags.SHGFI_SYSICONINDEX);

                var iconIndex = shellFileInfo.iIcon;

                IImageList imageList = null;
                // Interface identifier passed to SHGetImageList so it returns the list through the
                // IImageList reference.
                var imageGuid = new Guid("192B9D83-50FC-457B-90A0-2B82A8B5DAE1");
                if (NativeMethods.SHGetImageList((int)Shell32Constants.SystemImageListType.SHIL_JUMBO, ref imageGuid, ref imageList) !=
                    HResults.S_OK)
                    return null;

                var iconHandle = IntPtr.Zero;
                // GetIcon creates a new icon handle owned by the caller, which is why it is
                // destroyed right after the bitmap copy below.
                if (imageList.GetIcon(iconIndex,
                        (int)(Comctl32Types.ImageListDrawFlags.ILD_IMAGE | Comctl32Types.ImageListDrawFlags.ILD_TRANSPARENT),
                        ref iconHandle) !=
                    HResults.S_OK)
                    return null;

                var bitmapSource = Imaging.CreateBitmapSourceFromHIcon(iconHandle, System.Windows.Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
                // The bitmap already holds a copy, so destroying the handle here does not affect
                // the result; a failed destroy is only logged.
                if (NativeMethods.DestroyIcon(iconHandle) == 0)
                    Logger.WarnCallerData(ClassId, "Failed to destroy icon, possible memory leak.");

                // Freezing makes the bitmap immutable and usable from threads other than the one
                // that created it; an image that cannot freeze is discarded.
                if (!bitmapSource.CanFreeze)
                    return null;

                bitmapSource.Freeze();
                return bitmapSource;
            }
            catch (Exception ex)
            {
                Logger.TraceCallerData(ClassId, $"Error getting icon from file: {executableFilePath}\n{ex}");
            }

            return null;
        }
    }
}
