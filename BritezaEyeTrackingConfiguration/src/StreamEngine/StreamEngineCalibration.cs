/*
 * Runs one calibration session on a StreamEngine eye tracker. Calibrate saves the tracker's
 * current calibration data and starts calibrating. CollectData and DiscardData feed points to the
 * tracker while a local list tracks the accepted ones. Complete applies the new calibration,
 * optionally stores it with the point count, and stops the session. Cancel, or a failed Complete,
 * puts the saved calibration back. Every method except Calibrate throws InvalidOperationException
 * unless a session is active, and tracker failures are reported through Failed with a phase and an
 * error category.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Tobii.StreamEngine;
using Tobii.StreamEngine.Net;
using Briteza.Common.Logging;
using Briteza.Common.Utils;
using Briteza.EyeTracking.Configuration.Calibration;
using Briteza.EyeTracking.Configuration.Storage;
using Briteza.EyeTracking.Core.EyeTracker.StreamEngine;

namespace Briteza.EyeTracking.Configuration.StreamEngine
{
    internal class StreamEngineCalibration : DisposableBase, ICalibration
    {
        private const string ClassId = nameof(StreamEngineCalibration);

        private readonly ILog _log;
        private readonly ICalibrationStorage _calibrationStorage;
        private readonly IStreamEngineEyeTracker _streamEngineEyeTracker;

        /// <summary>
        /// Calibration data saved by Calibrate so it can be restored. It is null when reading it
        /// failed or once it has been reapplied, and ApplyPreviousCalibration then does nothing.
        /// </summary>
        private byte[] _previousCalibrationData;
        /// <summary>
        /// Created fresh by every Calibrate and cleared by StopCalibration. Its Count is the point
        /// count stored by Complete.
        /// </summary>
        private List<Point> _calibrationPoints = null;

        internal StreamEngineCalibration(ILog log, IStreamEngineEyeTracker streamEngineEyeTracker, ICalibrationStorage calibrationStorage)
        {
            _log = log;
            _log.TraceCallerData(ClassId);

            // Only the eye tracker is null-checked. A null storage is allowed and makes Complete
            // skip storing, while the log is used before any check.
            _streamEngineEyeTracker = streamEngineEyeTracker ?? throw new ArgumentNullException(nameof(streamEngineEyeTracker));
            _calibrationStorage = calibrationStorage;
        }

        public event EventHandler<CalibrationResultEventArgs> Completed;
        public event EventHandler<CalibrationFailureResultEventArgs> Failed;
        /// <summary>
        /// Becomes true only after StartCalibration succeeds, and StopCalibration sets it false
        /// even when stopping fails.
        /// </summary>
        public bool IsCalibrating { get; private set; }

        public bool Calibrate()
        {
            _log.TraceCallerData(ClassId, "Starting calibration...");

            if (IsCalibrating)
            {
                throw new InvalidOperationException("A calibration has already been started!");
            }

            // Failing to read the current data does not block calibration; it only means Cancel
            // has nothing to restore.
            try
            {
                _previousCalibrationData = _streamEngineEyeTracker.GetCalibrationData();
            }
            catch (Exception e)
            {
                _log.WarnCallerData(ClassId, "Failed to get the previous calibration data.", e);
                _previousCalibrationData = null;
            }

            try
            {
                _calibrationPoints = new List<Point>();
                _streamEngineEyeTracker.StartCalibration();
                // Set after StartCalibration so that a start failure leaves no session active.
                IsCalibrating = true;
                return true;
            }
            catch (TobiiApiException ex)
            {
                _log.ErrorCallerData(ClassId, "Failed to start calibration!", ex);
                Failed?.Invoke(this, new CalibrationFailureResultEventArgs(CalibrationPhase.Start, ParseException(ex), ex));
                return false;
            }
        }

        public bool Cancel()
        {
            _log.TraceCallerData(ClassId, "Canceling calibration...");

            if (!IsCalibrating)
            {
                throw new InvalidOperationException("A calibration has not been started!");
            }

            // Stopping without raising Completed; the saved calibration is restored even if the
            // stop itself failed.
            var result = StopCalibration(false);
            ApplyPreviousCalibration();
            return result;
        }

        public bool CollectData(Point point)        
        {   
            _log.TraceCallerData(ClassId, $"Collecting data for point ({point.X},{point.Y})...");

            if (!IsCalibrating)
            {
                throw new InvalidOperationException("A calibration has not been started!");
            }

            try
            {
                _streamEngineEyeTracker.CollectCalibrationData(point);

                // If the session was stopped while the tracker call ran, the point is not recorded
                // and false is returned.
                if (!IsCalibrating)
                {
                    return false;
                }

                // List allows duplicates, so collecting the same point twice counts it twice.
                _calibrationPoints?.Add(point);
                return true;
            }
            catch (TobiiApiException ex)
            {
                _log.ErrorCallerData(ClassId, "Failed to collect data!", ex);
                Failed?.Invoke(this, new CalibrationFailureResultEventArgs(CalibrationPhase.CollectData, ParseException(ex), ex));
                return false;
            }
        }

        public bool DiscardData(Point point)
        {
            _log.TraceCallerData(ClassId, $"Discarding data for point ({point.X},{point.Y})...");

            if (!IsCalibrating)
            {
                throw new InvalidOperationException("A calibration has not been started!");
            }

            try
            {
                _streamEngineEyeTracker.DiscardCalibrationData(point);

                if (!IsCalibrating)
                {
                    return false;
                }

                // Remove drops only the first equal entry, so a point collected twice still counts
                // once after one discard.
                _calibrationPoints?.Remove(point);
                return true;
            }
            catch (TobiiApiException ex)
            {
                _log.ErrorCallerData(ClassId, "Failed to discard data!", ex);
                // Discard failures are reported with the CollectData phase.
                Failed?.Invoke(this, new CalibrationFailureResultEventArgs(CalibrationPhase.CollectData, ParseException(ex), ex));
                return false;
            }
        }

        public bool Complete()
        {   
            _log.TraceCallerData(ClassId, "Completing calibration...");
            
            if (!IsCalibrating)
            {
                throw new InvalidOperationException("A calibration has not been started!");
            }

            bool result;

            try
            {
                _log.InfoCallerData(ClassId, "Applying the calibration against StreamEngine.");
                // Calibration data is read for storage only after a successful apply.
                _streamEngineEyeTracker.ApplyCalibration();
                result = true;

                if (_calibrationStorage != null)
                {
                    _log.InfoCallerData(ClassId, "Storing the calibration results.");
                    // Count is collects minus discards; for example five collects and one discard
                    // store 4.
                    _calibrationStorage.Store(_streamEngineEyeTracker.Uri, _calibrationPoints.Count, _streamEngineEyeTracker.GetCalibrationData());
                }
            }
            catch (Exception ex)
            {
                _log.ErrorCallerData(ClassId, "Failed to apply calibration!", ex);
                Failed?.Invoke(this, new CalibrationFailureResultEventArgs(CalibrationPhase.Apply, ParseException(ex as TobiiApiException), ex));
                result = false;
            }

            // StopCalibration is evaluated first, so the session always stops, and Completed fires
            // whenever the stop succeeds, even after an apply failure.
            var stopResult = StopCalibration(true) && result;

            // Restoring happens after the stop, and only when apply or storing failed.
            if (!result)
            {
                ApplyPreviousCalibration();
            }

            return stopResult;
        }

        /// <summary>
        /// Applies the current data while keeping the session open; failures are only logged, and
        /// Failed is not raised.
        /// </summary>
        public bool Apply()
        {
            _log.TraceCallerData(ClassId, "Applying calibration...");

            if (!IsCalibrating)
            {
                throw new InvalidOperationException("A calibration has not been started!");
            }

            try
            {
                _log.InfoCallerData(ClassId, "Applying the calibration against StreamEngine.");
                _streamEngineEyeTracker.ApplyCalibration();
                return true;
            }
            catch (Exception ex)
            {
                _log.ErrorCallerData(ClassId, "Failed to apply calibration!", ex);
                return false;
            }
        }

        protected override void Dispose(bool disposeManaged)
        {
            base.Dispose(disposeManaged);
            // Disposes the storage passed into the constructor.
            _calibrationStorage?.Dispose();
        }

        /// <summary>
        /// Maps Tobii result codes to a calibration error: the three availability and connection
        /// codes become Connection, and anything else, or a null exception, becomes Unknown.
        /// </summary>
        private static CalibrationError ParseException(TobiiApiException exception)
        {
            if (exception == null)
            {
                return CalibrationError.Unknown;
            }

            var resultCode = exception.ResultCode;

            if (resultCode == tobii_error_t.TOBII_ERROR_NOT_AVAILABLE ||
                resultCode == tobii_error_t.TOBII_ERROR_CONNECTION_FAILED ||
                resultCode == tobii_error_t.TOBII_ERROR_CONNECTION_FAILED_DRIVER)
            {
                return CalibrationError.Connection;
            }

            return CalibrationError.Unknown;
        }

        private bool StopCalibration(bool raiseCompleted)
        {
            // State is cleared before the tracker call so the session counts as ended even if
            // stopping throws. The list is never null here because every caller first checks
            // IsCalibrating.
            _calibrationPoints.Clear();
            IsCalibrating = false;

            try
            {
                _streamEngineEyeTracker.StopCalibration();

                if (raiseCompleted)
                {
                    Completed?.Invoke(this, new CalibrationResultEventArgs());
                }

                return true;
            }
            catch (TobiiApiException ex)
            {
                _log.ErrorCallerData(ClassId, "Failed to stop calibration!", ex);
                Failed?.Invoke(this, new CalibrationFailureResultEventArgs(CalibrationPhase.Stop, ParseException(ex), ex));
                return false;
            }
        }

        /// <summary>
        /// Saved data is used only once: it is set to null afterwards even when applying it failed.
        /// </summary>
        private void ApplyPreviousCalibration()
        {
            if (_previousCalibrationData == null)
            {
                return;
            }

            try
            {
                _streamEngineEyeTracker.ApplyCalibration(_previousCalibrationData);
            }
            catch (Exception e)
            {
                _log.WarnCallerData(ClassId, "Failed to apply the previous calibration data.", e);
            }
            _previousCalibrationData = null;
        }
    }
}
