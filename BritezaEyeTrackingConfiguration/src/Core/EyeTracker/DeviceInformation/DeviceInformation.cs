/*
 * Describes a connected tracker: a general interface with no members, a Tobii variant that adds
 * the serial number, and an immutable implementation of it.
 */
namespace Briteza.EyeTracking.Core.EyeTracker.DeviceInformation
{
    /// <summary>
    /// What a connected tracker tells about itself.
    /// </summary>
    public interface IEyeTrackerDeviceInformation
    {
    }

    /// <summary>
    /// Callers get this from the general interface with AsTobiiEyeTrackerDeviceInformation, which
    /// gives null for other trackers.
    /// </summary>
    public interface ITobiiEyeTrackerDeviceInformation : IEyeTrackerDeviceInformation
    {
        string SerialNumber { get; }
    }

    public class TobiiEyeTrackerDeviceInformation : ITobiiEyeTrackerDeviceInformation
    {
        public TobiiEyeTrackerDeviceInformation(string serialNumber)
        {
            SerialNumber = serialNumber;
        }

        public string SerialNumber { get; }

        public override string ToString() => $"{nameof(SerialNumber)}: {SerialNumber}";
    }
}
