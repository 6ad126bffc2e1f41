/*
 * Declares a logger with five levels, from Trace to Error; each call takes a message and an
 * optional exception, and the implementation decides where the line goes.
 */
using System;

namespace Briteza.Common.Logging
{
    /// <summary>
    /// A logger, one method per level.
    /// </summary>
    public interface ILog
    {
        void Trace(string message, Exception exception = null);
        void Debug(string message, Exception exception = null);
        void Info(string message, Exception exception = null);
        void Warn(string message, Exception exception = null);
        void Error(string message, Exception exception = null);
    }
}
