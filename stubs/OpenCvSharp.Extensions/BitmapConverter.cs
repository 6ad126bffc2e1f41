// Stand-in for the OpenCvSharp.Extensions package, which is not served: only the Bitmap to Mat
// conversion that the classifiers call. 24 bits per pixel give a BGR Mat, 32 bits per pixel a BGRA Mat.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace OpenCvSharp.Extensions
{
    public static class BitmapConverter
    {
        public static Mat ToMat(this Bitmap src)
        {
            if (src == null) throw new ArgumentNullException(nameof(src));

            MatType type;
            switch (src.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    type = MatType.CV_8UC3;
                    break;
                case PixelFormat.Format32bppRgb:
                case PixelFormat.Format32bppArgb:
                case PixelFormat.Format32bppPArgb:
                    type = MatType.CV_8UC4;
                    break;
                default:
                    throw new NotSupportedException($"Pixel format {src.PixelFormat} is not supported.");
            }

            var mat = new Mat(src.Height, src.Width, type);
            var data = src.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.ReadOnly, src.PixelFormat);
            try
            {
                var rowBytes = src.Width * type.Channels;
                var row = new byte[rowBytes];
                for (var y = 0; y < src.Height; y++)
                {
                    // GDI+ rows are padded to their stride and stored as BGR(A), as OpenCV wants them.
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, rowBytes);
                    Marshal.Copy(row, 0, mat.Ptr(y), rowBytes);
                }
            }
            finally
            {
                src.UnlockBits(data);
            }

            return mat;
        }
    }
}
