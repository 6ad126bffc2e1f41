/*
 * Builds and owns the StreamEngine configuration objects for one eye tracker. The constructor
 * takes the generic tracker as a StreamEngine tracker and builds the storages, calibration,
 * display setup and status manager, all sharing that tracker and log. Enable and Disable start and
 * stop the status manager, and Dispose releases everything created.
 */
using System;
using Tobii.StreamEngine.Net;
using Briteza.Common.Devices.Screen;
using Briteza.Common.Logging;
using Briteza.Common.Utils;
using Briteza.EyeTracking.Configuration.Managers;
using Briteza.EyeTracking.Configuration.Storage;
using Briteza.EyeTracking.Core.EyeTracker;
using Briteza.EyeTracking.Core.EyeTracker.StreamEngine;
using Briteza.EyeTracking.Core.Utils.Tetc;

namespace Briteza.EyeTracking.Configuration.StreamEngine
{
    public class StreamEngineConfigurator : DisposableBase, IConfigurator
    {
        private const string ClassId = nameof(StreamEngineConfigurator);

        private readonly ILog _log;
        private readonly IStreamEngineEyeTracker _streamEngineEyeTracker;
        private readonly IScreenProvider _screenProvider;
        private IStatusManager StatusManager { get; set; }
        private ICalibrationStorage _calibrationStorage;
        private IDisplaySetupStorage _displaySetupStorage;

        public StreamEngineConfigurator(ILog log, Core.EyeTracker.IEyeTracker eyeTracker, IScreenProvider eyeTrackedScreenProvider)
        {
            _log = log;
            _log.TraceCallerData(ClassId);

            // A tracker of another type gives the same ArgumentNullException as a null one.
            _streamEngineEyeTracker = eyeTracker as IStreamEngineEyeTracker ?? throw new ArgumentNullException(nameof(eyeTracker));
            _screenProvider = eyeTrackedScreenProvider;
            // Calibration and DisplaySetup are set before the constructor returns.
            Initialize();
        }

        #region IConfigurator members

        public ICalibration Calibration { get; private set; }

        public IDisplaySetup DisplaySetup { get; private set; }

        public void Enable()
        {
            StatusManager?.Start();
        }

        public void Disable()
        {
            StatusManager?.Stop();
        }

        #endregion

        #region protected overrides

        protected override void Dispose(bool disposeManaged)
        {
            _log.DebugCallerData(ClassId);
            base.Dispose(disposeManaged);
            Calibration?.Dispose();
            DisplaySetup?.Dispose();
            StatusManager?.Dispose();
            _calibrationStorage?.Dispose();
            _displaySetupStorage?.Dispose();
        }

        #endregion

        #region private members

        private void Initialize()
        {
            _calibrationStorage = null;

            // Calibration storage exists only outside NUnit runs and when Tetc is installed;
            // otherwise it stays null and Complete skips storing.
            if(AssemblyHelper.IsRunningFromNUnit == false)
            {
                if (TetcUtil.Instance.IsTetcInstalled)
                {
                    _calibrationStorage = new TetcCalibrationStorage(_log, null);
                }
            }
            
            _displaySetupStorage = new StreamEngineDisplaySetupStorage(_log);
            Calibration = new StreamEngineCalibration(_log, _streamEngineEyeTracker, _calibrationStorage);
            DisplaySetup = new StreamEngineDisplaySetup(_log, _streamEngineEyeTracker, _screenProvider, _displaySetupStorage);
            // Created last because it needs the DisplaySetup built on the line before.
            StatusManager = new StreamEngineStatusManager(_log, _streamEngineEyeTracker, DisplaySetup);
        }

        #endregion
    }
}
