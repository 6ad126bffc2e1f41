using Briteza.EyeTracking.Core.EyeTracker.DeviceInformation;

namespace Briteza.EyeTracking.Core.Utils.Extensions
{
    public static class DeviceInformationExtensions
    {
        /// <summary>
        /// Null when the information is not a Tobii tracker's.
        /// </summary>
        public static ITobiiEyeTrackerDeviceInformation AsTobiiEyeTrackerDeviceInformation(this IEyeTrackerDeviceInformation information) =>
            information as ITobiiEyeTrackerDeviceInformation;
    }
}
