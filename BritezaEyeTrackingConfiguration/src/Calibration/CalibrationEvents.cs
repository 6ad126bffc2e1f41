/*
 * Defines what a calibration reports when it ends: a plain completion, or a failure naming the
 * step that failed, the kind of error and the exception behind it.
 */
using System;

namespace Briteza.EyeTracking.Configuration.Calibration
{
    public enum CalibrationPhase
    {
        Start,
        CollectData,
        Apply,
        Stop,
    }

    public enum CalibrationError
    {
        Unknown,
        Connection,
    }

    public class CalibrationResultEventArgs : EventArgs
    {
    }

    public class CalibrationFailureResultEventArgs : CalibrationResultEventArgs
    {
        public CalibrationFailureResultEventArgs(CalibrationPhase phase, CalibrationError error, Exception exception)
        {
            Phase = phase;
            Error = error;
            Exception = exception;
        }

        /// <summary>
        /// Which calibration step failed, so handlers can tell a failed start from a failed
        /// collect, apply or stop.
        /// </summary>
        public CalibrationPhase Phase { get; }

        public CalibrationError Error { get; }

        public Exception Exception { get; }
    }
}
