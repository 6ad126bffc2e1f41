using System.Windows;

namespace Briteza.Common.Models.Displays
{
    /// <summary>
    /// A screen, by its device name and monitor id, with its physical size in mm.
    /// </summary>
    public class Display
    {
        public Display(string deviceName, string monitorId)
        {
            DeviceName = deviceName;
            MonitorId = monitorId;
        }

        public string DeviceName { get; }

        public string MonitorId { get; }

        public Size PhysicalSize { get; set; }

        public override string ToString() =>
            $"{nameof(DeviceName)}: {DeviceName}, {nameof(MonitorId)}: {MonitorId}, {nameof(PhysicalSize)}: {PhysicalSize}";
    }
}
