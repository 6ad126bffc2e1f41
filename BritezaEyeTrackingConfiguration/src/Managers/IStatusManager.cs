using System;

namespace Briteza.EyeTracking.Configuration.Managers
{
    /// <summary>
    /// Watches the tracker's status while started.
    /// </summary>
    public interface IStatusManager : IDisposable
    {
        void Start();

        void Stop();
    }
}
