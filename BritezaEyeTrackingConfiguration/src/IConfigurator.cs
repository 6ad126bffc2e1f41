using System;
using System.Windows;
using Briteza.EyeTracking.Configuration.Calibration;
using Briteza.EyeTracking.Configuration.DisplaySetup;

namespace Briteza.EyeTracking.Configuration
{
    /// <summary>
    /// Calibration, display setup and status monitoring of one eye tracker.
    /// </summary>
    public interface IConfigurator : IDisposable
    {
        ICalibration Calibration { get; }

        IDisplaySetup DisplaySetup { get; }

        void Enable();

        void Disable();
    }

    /// <summary>
    /// One calibration session at a time: start it, collect data at points, then complete or cancel it.
    /// </summary>
    public interface ICalibration : IDisposable
    {
        event EventHandler<CalibrationResultEventArgs> Completed;
        event EventHandler<CalibrationFailureResultEventArgs> Failed;

        bool IsCalibrating { get; }

        bool Calibrate();
        bool CollectData(Point point);
        bool DiscardData(Point point);
        bool Complete();
        bool Cancel();
        bool Apply();
    }

    /// <summary>
    /// Where the tracked screen is, in size, relative to the tracker; stored per screen and tracker.
    /// </summary>
    public interface IDisplaySetup : IDisposable
    {
        event EventHandler<DisplayChangedEventArgs> DisplayChanged;

        string DeviceName { get; }

        DisplaySetupData GetStored(string deviceName = null, string eyeTrackerSerialNumber = null);

        void Apply(string deviceName, Size size, string eyeTrackerSerialNumber = null, Offset eyeTrackerOffset = new Offset());

        void ApplyFromStorage();
    }
}
