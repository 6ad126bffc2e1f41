using System;
using Briteza.EyeTracking.Configuration.DisplaySetup;

namespace Briteza.EyeTracking.Configuration.Storage
{
    /// <summary>
    /// Keeps completed calibrations.
    /// </summary>
    public interface ICalibrationStorage : IDisposable
    {
        void Store(Uri eyeTrackerUri, int pointCount, byte[] calibrationData);
    }

    /// <summary>
    /// Keeps display setups by screen and tracker serial number.
    /// </summary>
    public interface IDisplaySetupStorage : IDisposable
    {
        /// <summary>
        /// Null when nothing is stored for the pair.
        /// </summary>
        DisplaySetupData Load(string deviceName, string eyeTrackerSerialNumber);

        void Save(DisplaySetupData data);
    }
}
