/*
 * Writes a completed calibration to one JSON file: the tracker uri, the point count and the raw
 * calibration bytes. Each Store replaces the whole file, so only the latest calibration is kept,
 * and any failure is logged and rethrown as PersistToStorageException.
 */
using System;
using System.IO;
using Briteza.Common.Extensions;
using Briteza.Common.Logging;
using Briteza.Common.Utils;
using Briteza.EyeTracking.Configuration.Util;
using Briteza.EyeTracking.Configuration.Util.Exceptions.Storage;

namespace Briteza.EyeTracking.Configuration.Storage
{
    /// <summary>
    /// Stores the last completed calibration, with the tracker's uri and the number of points, as JSON in
    /// <see cref="Paths.CalibrationConfigFilePath"/>, or in the file given.
    /// </summary>
    public class TetcCalibrationStorage : DisposableBase, ICalibrationStorage
    {
        private const string ClassId = nameof(TetcCalibrationStorage);

        private readonly ILog _log;
        private readonly string _filePath;

        public TetcCalibrationStorage(ILog log, string filePath)
        {
            _log = log;
            _filePath = filePath ?? Paths.CalibrationConfigFilePath;
        }

        public void Store(Uri eyeTrackerUri, int pointCount, byte[] calibrationData)
        {
            _log.DebugCallerData(ClassId, $"{nameof(eyeTrackerUri)}='{eyeTrackerUri}', {nameof(pointCount)}={pointCount}");

            try
            {
                // Creates the folder first, since WriteAllText fails when the directory does not
                // exist; an existing folder is left as it is.
                Path.GetDirectoryName(_filePath).CreateDirectory();
                // Json.NET writes the byte array as a base64 string.
                File.WriteAllText(_filePath, new { EyeTrackerUri = eyeTrackerUri, PointCount = pointCount, CalibrationData = calibrationData }.ToJsonIndented());
            }
            catch (Exception ex)
            {
                var message = $"Failed to store the calibration! [{nameof(_filePath)} = {_filePath}]";
                _log.ErrorCallerData(ClassId, message, ex);
                // Wrapping keeps the file path in the message and the original error as the inner
                // exception.
                throw new PersistToStorageException(message, ex);
            }
        }
    }
}
