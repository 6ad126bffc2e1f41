using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using Briteza.Common.Devices.Screen;
using Briteza.Common.Logging;
using Briteza.EyeTracking.Configuration.DisplaySetup;
using Briteza.EyeTracking.Configuration.StreamEngine;
using Briteza.EyeTracking.Configuration.Util;
using StandIn.EyeTracking;

namespace Examples
{
    /// <summary>
    /// eyetracking &lt;width&gt;x&lt;height&gt; [--offset x,y,z] [--disconnected] [calibration points x,y ...]
    /// </summary>
    public static class EyeTrackingExample
    {
        public static int Run(string[] args)
        {
            // Example: 527x296 gives [527, 296]; with no arguments size is null, and null?.Length
            // != 2 is true, so that case also prints the usage.
            var size = args.FirstOrDefault()?.Split('x').Select(Number).ToArray();
            if (size?.Length != 2)
            {
                Console.Error.WriteLine("usage: eyetracking <width mm>x<height mm> [--offset x,y,z] [--disconnected] [calibration points x,y ...]");
                return 2;
            }

            var rest = args.Skip(1).ToList();
            var offset = new Offset();
            var offsetIndex = rest.IndexOf("--offset");
            if (offsetIndex >= 0)
            {
                var xyz = rest[offsetIndex + 1].Split(',').Select(Number).ToArray();
                offset = new Offset(xyz[0], xyz[1], xyz[2]);
                // The flag and its value are both removed so neither is read as a calibration
                // point; without the flag the default Offset is used.
                rest.RemoveRange(offsetIndex, 2);
            }

            var tracker = new StandInEyeTracker("SE-0001");
            // Remove reports whether the flag was present, and the tracker is disconnected before
            // the configurator receives it.
            if (rest.Remove("--disconnected"))
            {
                tracker.Disconnect();
            }

            var screens = new PrimaryScreenProvider();
            // The configurator's log goes to TextWriter.Null, so only this method's own lines are
            // printed.
            using (var configurator = new StreamEngineConfigurator(new TextWriterLog(TextWriter.Null), tracker, screens))
            {
                var calibration = configurator.Calibration;
                calibration.Completed += (sender, e) => Console.WriteLine($"calibration completed: {tracker.GetCalibrationData()?.Length ?? 0} bytes of data");
                calibration.Failed += (sender, e) => Console.WriteLine($"calibration failed: phase {e.Phase}, error {e.Error} ({e.Exception?.Message})");

                Console.WriteLine($"calibrating on {tracker.Uri}");
                // Points are collected and the calibration completed only when Calibrate returns
                // true; each point is an x,y pair such as 0.1,0.1.
                if (calibration.Calibrate())
                {
                    foreach (var point in rest.Select(p => p.Split(',').Select(Number).ToArray()))
                    {
                        Console.WriteLine($"  collected ({point[0]}, {point[1]}): {calibration.CollectData(new Point(point[0], point[1]))}");
                    }

                    calibration.Complete();
                }

                var deviceName = screens.Screen.DeviceName;
                Console.WriteLine($"display setup of {deviceName}: {size[0]} x {size[1]} mm, tracker offset {offset}");
                try
                {
                    // Any exception from Apply ends the run with code 1 before the stored setup is
                    // read back.
                    configurator.DisplaySetup.Apply(deviceName, new Size(size[0], size[1]), null, offset);
                }
                catch (Exception e)
                {
                    Console.WriteLine($"  not applied: {e.Message}");
                    return 1;
                }

                // The stored setup is read back after applying and printed with the path of its
                // file.
                var stored = configurator.DisplaySetup.GetStored();
                Console.WriteLine($"  stored: {stored.Display.DeviceName} ({stored.Display.MonitorId}), {stored.Display.PhysicalSize.Width} x {stored.Display.PhysicalSize.Height} mm, " +
                                  $"tracker {stored.EyeTrackerSerialNumber} at offset {stored.Offset}");
                Console.WriteLine($"  in {Paths.DisplaySetupConfigFilePath}");
            }

            return 0;
        }

        private static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>
        /// The primary screen, which never changes here.
        /// </summary>
        private class PrimaryScreenProvider : IScreenProvider
        {
            /// <summary>
            /// Keeps no handlers, because the screen reported here never changes.
            /// </summary>
            public event EventHandler<ScreenChangedEventArgs> ScreenChanged
            {
                add { }
                remove { }
            }

            public System.Windows.Forms.Screen Screen => System.Windows.Forms.Screen.PrimaryScreen;
        }
    }
}
