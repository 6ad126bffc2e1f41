using System;
using System.Collections.Generic;
using Briteza.Common.Models.Displays;

namespace Briteza.EyeTracking.Configuration.DisplaySetup
{
    /// <summary>
    /// The tracker's offset from its standard place below the screen, in mm.
    /// </summary>
    public struct Offset
    {
        public Offset(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public override string ToString() => $"({X}, {Y}, {Z})";
    }

    /// <summary>
    /// A screen with one tracker's offset on it.
    /// </summary>
    public class DisplaySetupData
    {
        public Display Display { get; set; }
        public string EyeTrackerSerialNumber { get; set; }
        public Offset Offset { get; set; }

        public override string ToString() =>
            $"{nameof(Display)}: {Display}, {nameof(EyeTrackerSerialNumber)}: {EyeTrackerSerialNumber}, {nameof(Offset)}: {Offset}";
    }

    /// <summary>
    /// One stored screen with the offsets of every tracker used on it, by serial number.
    /// </summary>
    public class DisplayConfiguration
    {
        public DisplayConfiguration(Display display, Dictionary<string, Offset> eyeTrackerOffsets)
        {
            Display = display;
            EyeTrackerOffsets = eyeTrackerOffsets;
        }

        public Display Display { get; }

        public Dictionary<string, Offset> EyeTrackerOffsets { get; }
    }

    public class DisplayChangedEventArgs : EventArgs
    {
        public DisplayChangedEventArgs(Display display)
        {
            Display = display;
        }

        /// <summary>
        /// Null when nothing is stored for the screen and tracker.
        /// </summary>
        public Display Display { get; }
    }
}
