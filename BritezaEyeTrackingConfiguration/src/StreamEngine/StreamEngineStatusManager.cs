/*
 * Reapplies the stored display setup each time the tracker reports a connection, between Start and
 * Stop. Start subscribes to ConnectionChanged once, Stop unsubscribes, and disposing calls Stop; a
 * failure to apply is logged and not passed back to whatever raised the event.
 */
using System;
using Briteza.Common.Logging;
using Briteza.Common.Utils;
using Briteza.EyeTracking.Configuration.Managers;
using Briteza.EyeTracking.Core.EyeTracker;
using Briteza.EyeTracking.Core.EyeTracker.StreamEngine;

namespace Briteza.EyeTracking.Configuration.StreamEngine
{
    /// <summary>
    /// While started, applies the stored display setup each time the tracker connects.
    /// </summary>
    internal class StreamEngineStatusManager : DisposableBase, IStatusManager
    {
        private const string ClassId = nameof(StreamEngineStatusManager);

        private readonly ILog _log;
        private readonly IStreamEngineEyeTracker _eyeTracker;
        private readonly IDisplaySetup _displaySetup;
        private bool _isStarted;

        internal StreamEngineStatusManager(ILog log, IStreamEngineEyeTracker eyeTracker, IDisplaySetup displaySetup)
        {
            _log = log;
            _eyeTracker = eyeTracker ?? throw new ArgumentNullException(nameof(eyeTracker));
            _displaySetup = displaySetup ?? throw new ArgumentNullException(nameof(displaySetup));
        }

        public void Start()
        {
            _log.TraceCallerData(ClassId);
            // Without this guard a second Start would attach the handler twice and apply the setup
            // twice per connection.
            if (_isStarted) return;

            _eyeTracker.ConnectionChanged += OnConnectionChanged;
            _isStarted = true;
        }

        public void Stop()
        {
            _log.TraceCallerData(ClassId);
            // Removing a handler that is not attached does nothing, so Stop can run before Start
            // or more than once.
            _eyeTracker.ConnectionChanged -= OnConnectionChanged;
            _isStarted = false;
        }

        protected override void Dispose(bool disposeManaged)
        {
            base.Dispose(disposeManaged);
            // The finalizer passes false and so skips Stop, leaving the tracker untouched from the
            // finalizer thread.
            if (disposeManaged)
            {
                Stop();
            }
        }

        private void OnConnectionChanged(object sender, ConnectionChangedEventArgs e)
        {
            // Disconnections need nothing applied.
            if (!e.Connected) return;

            try
            {
                _displaySetup.ApplyFromStorage();
            }
            catch (Exception ex)
            {
                _log.ErrorCallerData(ClassId, "Failed to apply the stored display setup!", ex);
            }
        }
    }
}
