using System.Windows;

namespace Briteza.EyeTracking.Core.EyeTracker.StreamEngine
{
    /// <summary>
    /// A tracker driven through the Stream Engine: its native device and its calibration. The calls throw
    /// <see cref="Tobii.StreamEngine.Net.TobiiApiException"/> when the device fails.
    /// </summary>
    public interface IStreamEngineEyeTracker : IEyeTracker
    {
        /// <summary>
        /// Null while the tracker is disconnected.
        /// </summary>
        Tobii.StreamEngine.Net.IEyeTracker NativeEyeTracker { get; }

        void StartCalibration();
        void CollectCalibrationData(Point point);
        void DiscardCalibrationData(Point point);
        void ApplyCalibration();
        void StopCalibration();

        /// <summary>
        /// The calibration that the tracker uses now.
        /// </summary>
        byte[] GetCalibrationData();

        void ApplyCalibration(byte[] calibrationData);
    }
}
