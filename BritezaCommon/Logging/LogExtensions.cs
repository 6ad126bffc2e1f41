/*
 * Adds one extension per ILog level that puts a prefix, built from a class id and the calling
 * member's name, before the message and passes it and any exception on to that level. The compiler
 * fills callerName through CallerMemberName, so callers pass only the class id and, if they want,
 * a message.
 */
using System;
using System.Runtime.CompilerServices;

namespace Briteza.Common.Logging
{
    /// <summary>
    /// Logs a message prefixed with the class id and the calling member's name.
    /// </summary>
    public static class LogExtensions
    {
        /// <summary>
        /// Passing callerName explicitly replaces the member name the compiler would supply.
        /// </summary>
        public static void TraceCallerData(this ILog log, string classId, string message = null, Exception exception = null,
            [CallerMemberName] string callerName = null) => log.Trace(Format(classId, callerName, message), exception);

        public static void DebugCallerData(this ILog log, string classId, string message = null, Exception exception = null,
            [CallerMemberName] string callerName = null) => log.Debug(Format(classId, callerName, message), exception);

        public static void InfoCallerData(this ILog log, string classId, string message = null, Exception exception = null,
            [CallerMemberName] string callerName = null) => log.Info(Format(classId, callerName, message), exception);

        public static void WarnCallerData(this ILog log, string classId, string message = null, Exception exception = null,
            [CallerMemberName] string callerName = null) => log.Warn(Format(classId, callerName, message), exception);

        public static void ErrorCallerData(this ILog log, string classId, string message = null, Exception exception = null,
            [CallerMemberName] string callerName = null) => log.Error(Format(classId, callerName, message), exception);

        /// <summary>
        /// For classId "Foo" called from Start, a null or empty message gives "[Foo.Start]" and the
        /// message "ready" gives "[Foo.Start] ready".
        /// </summary>
        private static string Format(string classId, string callerName, string message) =>
            string.IsNullOrEmpty(message) ? $"[{classId}.{callerName}]" : $"[{classId}.{callerName}] {message}";
    }
}
