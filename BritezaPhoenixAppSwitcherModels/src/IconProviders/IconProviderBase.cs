/*
 * Shared base for icon providers: it holds the logger and turns a native icon handle into a frozen
 * WPF image for subclasses, which implement the window and executable lookups.
 */
using System;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Briteza.Common.Logging;

namespace Briteza.Phoenix.AppSwitcher.Models.IconProviders
{
    public abstract class IconProviderBase : IIconProvider
    {
        private const string ClassId = nameof(IconProviderBase);

        protected IconProviderBase(ILog logger)
        {
            Logger = logger;
        }

        protected ILog Logger { get; }

        public abstract ImageSource GetIconFromWindow(IntPtr windowHandle);
        public abstract ImageSource GetIconFromExecutable(string executableFilePath);

        /// <summary>
        /// A zero handle gives null. The handle is copied into a bitmap but not destroyed here, so
        /// the caller keeps ownership of it. Conversion errors are logged as warnings and, like
        /// unfreezable bitmaps, give null.
        /// </summary>
        protected ImageSource CreateImageSource(IntPtr iconHandle)
        {
            if (iconHandle == IntPtr.Zero)
                return null;

            try
            {
                var bitmapSource = Imaging.CreateBitmapSourceFromHIcon(iconHandle, System.Windows.Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
                if (!bitmapSource.CanFreeze)
                    return null;

                bitmapSource.Freeze();
                return bitmapSource;
            }
            catch (Exception ex)
            {
                Logger.WarnCallerData(ClassId, $"Failed to create image source from icon handle: {iconHandle}!", ex);
            }

            return null;
        }
    }
}
