/*
 * An exception for eye tracking failures that carries the Stream Engine error code when one caused
 * it.
 */
using System;
using Tobii.StreamEngine;

namespace Briteza.EyeTracking.Core.Utils.Exceptions.Storage
{
    public class EyeTrackingException : Exception
    {
        public EyeTrackingException(string message) : base(message)
        {
        }

        public EyeTrackingException(tobii_error_t error) : base($"Stream Engine error: {error}")
        {
            Error = error;
        }

        /// <summary>
        /// Null when built from a message alone.
        /// </summary>
        public tobii_error_t? Error { get; }
    }
}
