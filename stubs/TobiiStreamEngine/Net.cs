// Stand-in for the Tobii Stream Engine device SDK's .NET layer, which can't be had here.
using System;

namespace Tobii.StreamEngine.Net
{
    /// <summary>
    /// A connected device, by its device context.
    /// </summary>
    public interface IEyeTracker
    {
        IntPtr Context { get; }
    }

    public class TobiiApiException : Exception
    {
        public TobiiApiException(tobii_error_t resultCode)
            : base($"Stream Engine call failed: {resultCode}")
        {
            ResultCode = resultCode;
        }

        public tobii_error_t ResultCode { get; }
    }
}
