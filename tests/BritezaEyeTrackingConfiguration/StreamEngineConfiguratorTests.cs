/*
 * Tests StreamEngineConfigurator over StandInEyeTracker. The tests cover the calibration lifecycle
 * and how it reports device failures, a display setup that is pushed to the device's in-memory
 * store and saved to disk, the reapplying of stored setups on reconnect, RetryHelper and the PCEye
 * 5 bracket offset. Each test gets a fresh configuration folder, so stored setups never carry over
 * between tests. Every configurator made through Configure is disposed when its test ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Briteza.Common.Devices.Screen;
using Briteza.Common.Logging;
using Briteza.EyeTracking.Configuration;
using Briteza.EyeTracking.Configuration.Calibration;
using Briteza.EyeTracking.Configuration.DisplaySetup;
using Briteza.EyeTracking.Configuration.StreamEngine;
using Briteza.EyeTracking.Configuration.Util;
using Briteza.EyeTracking.Configuration.Util.Extensions;
using Briteza.EyeTracking.Core.Utils.Exceptions.Storage;
using StandIn.EyeTracking;
using Tobii.StreamEngine;
using Xunit;

namespace Briteza.Tests.EyeTracking
{
    /// <summary>
    /// Each test keeps its files in a folder of its own: Mono takes the application data folder from XDG_CONFIG_HOME.
    /// </summary>
    public class StreamEngineConfiguratorTests : IDisposable
    {
        /// <summary>
        /// Collects everything the configurators and RetryHelper log; the retry test reads it back.
        /// </summary>
        private readonly StringWriter _log = new StringWriter();
        private readonly List<IConfigurator> _configurators = new List<IConfigurator>();

        static StreamEngineConfiguratorTests()
        {
            // OpenCV's native runtime, which the classifier tests load, brings GTK 3 into this process, and Mono's
            // WinForms starts GTK 2 for its colours unless the desktop is KDE: GTK refuses the two in one process.
            Environment.SetEnvironmentVariable("DESKTOP_SESSION", "KDE");
        }

        /// <summary>
        /// xUnit builds a new instance for every test, so every test points XDG_CONFIG_HOME at a
        /// new folder; the "N" format gives the Guid's 32 hex digits with no hyphens.
        /// </summary>
        public StreamEngineConfiguratorTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "eyetracking-" + Guid.NewGuid().ToString("N")));
        }

        public void Dispose() => _configurators.ForEach(configurator => configurator.Dispose());

        /// <summary>
        /// The primary screen's device name serves as the screen key for display setups.
        /// </summary>
        private static string Screen => System.Windows.Forms.Screen.PrimaryScreen.DeviceName;

        /// <summary>
        /// Every configurator gets the shared log, the given tracker and a screen provider fixed on
        /// the primary screen.
        /// </summary>
        private IConfigurator Configure(StandInEyeTracker tracker)
        {
            var configurator = new StreamEngineConfigurator(new TextWriterLog(_log), tracker, new ScreenProvider());
            _configurators.Add(configurator);
            return configurator;
        }

        private static byte[] DataOf(params Point[] points) =>
            points.SelectMany(point => BitConverter.GetBytes(point.X).Concat(BitConverter.GetBytes(point.Y))).ToArray();

        private static string DisplayIdOf(StandInEyeTracker tracker)
        {
            Interop.tobii_get_display_id(tracker.NativeEyeTracker.Context, out var id);
            return id;
        }

        /// <summary>
        /// A second Calibrate while calibrating throws. The test collects two points and discards
        /// the first, so only (0.9, 0.9) is left to apply. After completion the session is closed,
        /// and collecting, completing or cancelling throws.
        /// </summary>
        [Fact]
        public void ACompletedCalibrationIsAppliedToTheTracker()
        {
            var tracker = new StandInEyeTracker("SE-1");
            var calibration = Configure(tracker).Calibration;
            var completed = 0;
            calibration.Completed += (s, e) => completed++;

            Assert.True(calibration.Calibrate());
            Assert.Throws<InvalidOperationException>(() => calibration.Calibrate());
            Assert.True(calibration.CollectData(new Point(0.1, 0.1)));
            Assert.True(calibration.CollectData(new Point(0.9, 0.9)));
            Assert.True(calibration.DiscardData(new Point(0.1, 0.1)));
            Assert.True(calibration.Complete());

            Assert.Equal(1, completed);
            Assert.False(calibration.IsCalibrating);
            Assert.Equal(DataOf(new Point(0.9, 0.9)), tracker.GetCalibrationData());
            Assert.Throws<InvalidOperationException>(() => calibration.CollectData(new Point()));
            Assert.Throws<InvalidOperationException>(() => calibration.Complete());
            Assert.Throws<InvalidOperationException>(() => calibration.Cancel());
        }

        /// <summary>
        /// The earlier data is written straight to the tracker, not through the configurator. Apply
        /// pushes the points collected so far, and Cancel puts the earlier bytes back.
        /// </summary>
        [Fact]
        public void CancelRestoresTheEarlierCalibration()
        {
            var tracker = new StandInEyeTracker("SE-1");
            var earlier = DataOf(new Point(0.5, 0.5));
            tracker.ApplyCalibration(earlier);
            var calibration = Configure(tracker).Calibration;

            calibration.Calibrate();
            calibration.CollectData(new Point(0.2, 0.2));
            Assert.True(calibration.Apply());
            Assert.Equal(DataOf(new Point(0.2, 0.2)), tracker.GetCalibrationData());

            Assert.True(calibration.Cancel());
            Assert.Equal(earlier, tracker.GetCalibrationData());
            Assert.False(calibration.IsCalibrating);
        }

        [Fact]
        public void AFailedApplyIsReportedAndRestoresTheEarlierCalibration()
        {
            var tracker = new StandInEyeTracker("SE-1");
            var earlier = DataOf(new Point(0.5, 0.5));
            tracker.ApplyCalibration(earlier);
            var calibration = Configure(tracker).Calibration;
            var failures = new List<(CalibrationPhase, CalibrationError)>();
            calibration.Failed += (s, e) =>
            {
                failures.Add((e.Phase, e.Error));
                tracker.Connect();
            };

            calibration.Calibrate();
            calibration.CollectData(new Point(0.2, 0.2));
            calibration.Apply();
            tracker.Disconnect();

            Assert.False(calibration.Complete());
            Assert.Equal(new[] { (CalibrationPhase.Apply, CalibrationError.Connection) }, failures);
            Assert.Equal(earlier, tracker.GetCalibrationData());
        }

        [Fact]
        public void StartFailuresMapTheDeviceErrors()
        {
            var tracker = new StandInEyeTracker("SE-1");
            var calibration = Configure(tracker).Calibration;
            var failures = new List<(CalibrationPhase, CalibrationError)>();
            calibration.Failed += (s, e) => failures.Add((e.Phase, e.Error));

            tracker.StartCalibration();         // the device is already calibrating: an internal error
            Assert.False(calibration.Calibrate());
            tracker.StopCalibration();
            tracker.Disconnect();
            Assert.False(calibration.Calibrate());
            Assert.False(calibration.IsCalibrating);

            Assert.Equal(new[] { (CalibrationPhase.Start, CalibrationError.Unknown), (CalibrationPhase.Start, CalibrationError.Connection) }, failures);
        }

        [Fact]
        public void ADisplaySetupIsPushedToTheTrackerAndStored()
        {
            var tracker = new StandInEyeTracker("SE-1");
            var displaySetup = Configure(tracker).DisplaySetup;
            // The configuration folder is new, so nothing is stored yet.
            Assert.Null(displaySetup.GetStored());

            displaySetup.Apply(Screen, new Size(510, 290), null, new Offset(0, -14.25, 2.65));

            // The expected display id is "<monitor id>#<device name>", where the monitor id is the
            // device name with its "\\.\" prefix removed.
            var monitorId = Screen.Replace(@"\\.\", "");
            Assert.Equal($"{monitorId}#{Screen}", DisplayIdOf(tracker));
            Interop.tobii_get_display_area(tracker.NativeEyeTracker.Context, out var area);
            Assert.Equal((-255f, 255f, 275.75f), (area.top_left_mm_xyz.x, area.top_right_mm_xyz.x, area.top_left_mm_xyz.y));
            Assert.True(File.Exists(Paths.DisplaySetupConfigFilePath));

            var stored = displaySetup.GetStored();
            Assert.Equal((Screen, monitorId, new Size(510, 290)), (stored.Display.DeviceName, stored.Display.MonitorId, stored.Display.PhysicalSize));
            Assert.Equal(("SE-1", new Offset(0, -14.25, 2.65)), (stored.EyeTrackerSerialNumber, stored.Offset));
        }

        /// <summary>
        /// Both trackers share one screen. The stored data keeps an offset for each serial number
        /// but only one physical size per screen, so SE-2's 600 × 340 replaces 510 × 290.
        /// GetStored() with no arguments gives this configurator's own tracker on the current
        /// screen. An unknown serial number or screen gives null.
        /// </summary>
        [Fact]
        public void OneScreenKeepsEachTrackersOffsetAndTheNewestSize()
        {
            var first = Configure(new StandInEyeTracker("SE-1")).DisplaySetup;
            var second = Configure(new StandInEyeTracker("SE-2")).DisplaySetup;

            first.Apply(Screen, new Size(510, 290), null, new Offset(1, 2, 3));
            second.Apply(Screen, new Size(600, 340), null, new Offset(4, 5, 6));

            Assert.Equal(new Offset(1, 2, 3), first.GetStored().Offset);
            Assert.Equal(new Offset(4, 5, 6), first.GetStored(Screen, "SE-2").Offset);
            Assert.Equal(new Size(600, 340), first.GetStored().Display.PhysicalSize);
            Assert.Null(first.GetStored(Screen, "SE-3"));
            Assert.Null(first.GetStored("no such screen"));
        }

        /// <summary>
        /// An unknown screen throws EyeTrackingException, a zero size throws ArgumentException, and
        /// a blank serial number throws ArgumentNullException. A disconnected tracker throws
        /// EyeTrackingException carrying NOT_AVAILABLE. After all of these failures nothing is
        /// stored.
        /// </summary>
        [Fact]
        public void SavingChecksTheScreenSizeAndSerialNumber()
        {
            var displaySetup = Configure(new StandInEyeTracker("SE-1")).DisplaySetup;
            Assert.Throws<EyeTrackingException>(() => displaySetup.Apply("no such screen", new Size(510, 290)));
            Assert.Throws<ArgumentException>(() => displaySetup.Apply(Screen, new Size(0, 0)));
            Assert.Throws<ArgumentNullException>(() => Configure(new StandInEyeTracker(" ")).DisplaySetup.Apply(Screen, new Size(510, 290)));

            var disconnected = new StandInEyeTracker("SE-2", connected: false);
            var error = Assert.Throws<EyeTrackingException>(() => Configure(disconnected).DisplaySetup.Apply(Screen, new Size(510, 290)));
            Assert.Equal(tobii_error_t.TOBII_ERROR_NOT_AVAILABLE, error.Error);
            Assert.Null(Configure(new StandInEyeTracker("SE-1")).DisplaySetup.GetStored());
        }

        /// <summary>
        /// Before Enable, a reconnect leaves the id that was overwritten with "other". While
        /// enabled, a reconnect writes the stored setup back. After Disable, reconnects no longer
        /// touch the device.
        /// </summary>
        [Fact]
        public void TheStatusManagerAppliesTheStoredSetupWhenTheTrackerConnects()
        {
            var tracker = new StandInEyeTracker("SE-1");
            var configurator = Configure(tracker);
            configurator.DisplaySetup.ApplyFromStorage();          // nothing stored: nothing applied
            Assert.Null(DisplayIdOf(tracker));

            configurator.DisplaySetup.Apply(Screen, new Size(510, 290));
            var applied = DisplayIdOf(tracker);

            Interop.tobii_set_display_id(tracker.NativeEyeTracker.Context, "other");
            tracker.Disconnect();
            tracker.Connect();
            Assert.Equal("other", DisplayIdOf(tracker));

            configurator.Enable();
            tracker.Disconnect();
            tracker.Connect();
            Assert.Equal(applied, DisplayIdOf(tracker));

            configurator.Disable();
            Interop.tobii_set_display_id(tracker.NativeEyeTracker.Context, "other");
            tracker.Disconnect();
            tracker.Connect();
            Assert.Equal("other", DisplayIdOf(tracker));
        }

        /// <summary>
        /// The second argument caps the attempts. A success stops the loop, so the first operation
        /// runs 3 times. An exception counts as a failed attempt and is logged with "attempt n of
        /// m". A negative third argument is accepted. With 0 attempts the operation never runs and
        /// the call returns false, so the counter stays at 2.
        /// </summary>
        [Fact]
        public void RetryHelperRetriesUntilTheOperationSucceeds()
        {
            var log = new TextWriterLog(_log);
            var attempts = 0;
            Assert.True(RetryHelper.Execute(log, 3, 0, "third time", () => ++attempts == 3));
            Assert.Equal(3, attempts);

            attempts = 0;
            Assert.False(RetryHelper.Execute(log, 2, -5, "throws", () => { attempts++; throw new InvalidOperationException("boom"); }));
            Assert.Equal(2, attempts);
            Assert.Contains("Operation failed: [throws] (attempt 2 of 2)! System.InvalidOperationException: boom", _log.ToString());

            Assert.False(RetryHelper.Execute(log, 0, 0, "never", () => { attempts++; return true; }));
            Assert.Equal(2, attempts);
        }

        /// <summary>
        /// Whatever Y and Z are given, the bracket offset replaces them with −14.25 and 2.65 and
        /// keeps X.
        /// </summary>
        [Fact]
        public void ThePcEye5BracketOffsetKeepsX()
        {
            Assert.Equal(new Offset(5, -14.25, 2.65), new Offset(5, 1, 1).ApplyPcEye5BracketOffset());
        }

        /// <summary>
        /// Always reports the primary screen. Its ScreenChanged accessors ignore handlers, so no
        /// screen change ever reaches the configurator.
        /// </summary>
        private class ScreenProvider : IScreenProvider
        {
            public event EventHandler<ScreenChangedEventArgs> ScreenChanged
            {
                add { }
                remove { }
            }

            public System.Windows.Forms.Screen Screen => System.Windows.Forms.Screen.PrimaryScreen;
        }
    }
}
