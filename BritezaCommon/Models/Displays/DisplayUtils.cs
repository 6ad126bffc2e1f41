using System;
using System.Collections.Generic;
using System.Linq;

namespace Briteza.Common.Models.Displays
{
    public static class DisplayUtils
    {
        /// <summary>
        /// One display per screen; the monitor id is the device name without its "\\.\" prefix.
        /// </summary>
        public static IEnumerable<Display> EnumerateDisplays() =>
            System.Windows.Forms.Screen.AllScreens.Select(screen => new Display(screen.DeviceName, screen.DeviceName.Replace(@"\\.\", "")));

        /// <summary>
        /// A new display for the screen with that device name, or null.
        /// </summary>
        public static Display GetDisplay(string deviceName) =>
            EnumerateDisplays().FirstOrDefault(display => string.Equals(display.DeviceName, deviceName, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The monitor id, "#", then the device name.
        /// </summary>
        public static string GenerateTobiiFormattedDisplayId(Display display) =>
            string.IsNullOrWhiteSpace(display?.MonitorId) ? null : $"{display.MonitorId}#{display.DeviceName}";
    }
}
