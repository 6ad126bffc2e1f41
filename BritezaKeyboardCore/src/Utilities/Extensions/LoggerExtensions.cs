/*
 * Formats trace messages and writes them through logger.Trace. The public entry points get the
 * caller's file path and member name from the CallerFilePath and CallerMemberName attributes. The
 * internal helpers build one line shaped as [category]Prefix Type.Member message, followed by a
 * newline and any exception text. Method tracing adds an argument list, and property tracing adds
 * old and new values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Briteza.Common.Logging;
using Briteza.Keyboard.Core.Utilities.Logging;

namespace Briteza.Keyboard.Core.Utilities.Extensions
{
	internal static class LoggerExtensions
	{
		private const string Null = "<null>";
		private const string Method = "Method";
		private const string Property = "Property";

		/// <summary>
		/// Adds no caller name. The output is "[category] message", then a newline and the
		/// exception text, which is empty when exception is null.
		/// </summary>
		internal static void Trace(this ILog logger, string messageCategory, string message = null, Exception exception = null) => logger.Trace($"[{messageCategory}] {message}\n{exception}");


		/// <summary>
		/// Writes through logger.Trace with the "Method " prefix. The property variant below
		/// differs only in using "Property ".
		/// </summary>
		internal static void PrefixedMethodDebug(
			this ILog logger,
			string messageCategory,
			string message = null, Exception exception = null,
			[CallerFilePath] string callingFilePath = null, [CallerMemberName] string callingMember = null) =>
				InternalPrefixedTrace(logger, messageCategory, message, exception, Method + " ", callingFilePath, callingMember);

		internal static void PrefixedPropertyDebug(
			this ILog logger,
			string messageCategory,
			string message = null, Exception exception = null,
			[CallerFilePath] string callingFilePath = null, [CallerMemberName] string callingMember = null) =>
				InternalPrefixedTrace(logger, messageCategory, message, exception, Property + " ", callingFilePath, callingMember);

		/// <summary>
		/// Logs a method call. Arguments may be null, in which case no argument list is printed.
		/// </summary>
		internal static void TraceMethod(
			this ILog logger,
			string messageCategory,
			Arguments arguments = null,
			string message = null,
			[CallerFilePath] string callingFilePath = null, [CallerMemberName] string callingMember = null) =>
				InternalTraceMethod(logger, messageCategory, arguments?.Values, message, callingFilePath, callingMember);

		internal static void TraceProperty(
			this ILog logger,
			string messageCategory,
			object oldValue, object newValue,
			string message = null,
			[CallerFilePath] string callingFilePath = null, [CallerMemberName] string callingMember = null) =>
				InternalTraceProperty(logger, messageCategory, oldValue, newValue, message, callingFilePath, callingMember);


		private static void InternalTraceMethod(
			ILog logger,
			string messageCategory,
			IReadOnlyDictionary<object, object> arguments = null,
			string message = null,
			string callingFilePath = null, string callingMember = null)
		{
			StringBuilder prefix = new StringBuilder();

			prefix.Append(" called.");

			if (arguments != null)
			{
				StringBuilder args = new StringBuilder();

				foreach (var arg in arguments)
				{
					args.Append(arg.Key ?? Null).Append(": ").Append(arg.Value ?? Null).Append(", ");
				}

				// Each pair was appended as "key: value, ", so trimming trailing spaces and commas
				// drops the last separator. For example, a=1 and b=2 give " Arguments: [a: 1, b:
				// 2]."
				prefix.Append(" Arguments: ["+ args.ToString().TrimEnd(' ', ',') +"].");
			}

			if (!string.IsNullOrWhiteSpace(message))
			{
				prefix.Append(" " + message);
			}

			InternalPrefixedTrace(
				logger,
				messageCategory,
				prefix.ToString(),
				exception: null,
				customPrefix: Method + " ",
				callingFilePath: callingFilePath,
				callingMember: callingMember);
		}

		private static void InternalTraceProperty(
			ILog logger,
			string messageCategory,
			object oldValue, object newValue,
			string message = null,
			string callingFilePath = null, string callingMember = null) =>
				InternalPrefixedTrace(
					logger,
					messageCategory,
					$" changed. From: {oldValue ?? Null}, to: {newValue ?? Null}. {message}",
					exception: null,
					customPrefix: Property + " ",
					callingFilePath: callingFilePath,
					callingMember: callingMember);

		private static void InternalPrefixedTrace(
			this ILog logger,
			string messageCategory,
			string message = null, Exception exception = null,
			string customPrefix = null,
			string callingFilePath = null, string callingMember = null)
		{
			// The type name comes from the caller's source file name, cut at the first dot. A path
			// ending in KeyboardModel.cs gives KeyboardModel, and Foo.Bar.cs gives Foo.
			var typeName = Path.GetFileNameWithoutExtension(callingFilePath).Split('.').FirstOrDefault();
			logger.Trace($"[{messageCategory}]{customPrefix}{typeName}.{callingMember}{message}\n{exception}");
		}
	}
}
