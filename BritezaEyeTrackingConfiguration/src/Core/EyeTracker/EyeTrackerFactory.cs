using System;
using Tobii.StreamEngine;

namespace Briteza.EyeTracking.Core.EyeTracker
{
    public static class EyeTrackerFactory
    {
        private static readonly Lazy<IntPtr> Api = new Lazy<IntPtr>(() =>
            Interop.tobii_api_create(out var api) == tobii_error_t.TOBII_ERROR_NO_ERROR ? api : IntPtr.Zero);

        /// <summary>
        /// The Stream Engine API context, created once; zero when it could not be created.
        /// </summary>
        public static IntPtr ApiContext => Api.Value;
    }
}
