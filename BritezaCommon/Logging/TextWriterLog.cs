/*
 * Implements ILog by writing one line per call to a given TextWriter: the local time to
 * milliseconds, the level name, the message and, when one is given, the exception's text.
 */
using System;
using System.IO;

namespace Briteza.Common.Logging
{
    /// <summary>
    /// Writes each log line, with its level and time, to the <see cref="TextWriter"/> it is given.
    /// </summary>
    public class TextWriterLog : ILog
    {
        private readonly TextWriter _writer;

        public TextWriterLog(TextWriter writer)
        {
            // A null writer fails here, at construction, and not at the first log call.
            _writer = writer ?? throw new ArgumentNullException(nameof(writer));
        }

        public void Trace(string message, Exception exception = null) => Write("TRACE", message, exception);
        public void Debug(string message, Exception exception = null) => Write("DEBUG", message, exception);
        public void Info(string message, Exception exception = null) => Write("INFO", message, exception);
        public void Warn(string message, Exception exception = null) => Write("WARN", message, exception);
        public void Error(string message, Exception exception = null) => Write("ERROR", message, exception);

        private void Write(string level, string message, Exception exception)
        {
            // Locking on the writer stops lines from concurrent callers from interleaving; any
            // other code that locks the same writer is serialized with these writes.
            lock (_writer)
            {
                // For example "14:03:07.125 INFO ready"; with an exception, its ToString text
                // follows after a space.
                _writer.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {level} {message}{(exception == null ? "" : " " + exception)}");
            }
        }
    }
}
