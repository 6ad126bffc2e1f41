using System;
using Briteza.EyeTracking.Core.EyeTracker.DeviceInformation;

namespace Briteza.EyeTracking.Core.EyeTracker
{
    /// <summary>
    /// An eye tracker that can connect and disconnect.
    /// </summary>
    public interface IEyeTracker
    {
        event EventHandler<ConnectionChangedEventArgs> ConnectionChanged;

        Uri Uri { get; }

        /// <summary>
        /// Null while no tracker has been connected.
        /// </summary>
        IEyeTrackerDeviceInformation DeviceInformation { get; }
    }

    public class ConnectionChangedEventArgs : EventArgs
    {
        public ConnectionChangedEventArgs(bool connected, IEyeTrackerDeviceInformation deviceInformation)
        {
            Connected = connected;
            DeviceInformation = deviceInformation;
        }

        public bool Connected { get; }

        public IEyeTrackerDeviceInformation DeviceInformation { get; }
    }
}
