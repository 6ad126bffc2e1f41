/*
 * Maps a window handle to the id and Process object of its owning process, launches processes,
 * reads a process's executable path through native calls, and checks whether a named process is
 * running. GetProcess builds on GetProcessId, and IsRunning calls GetExecutableFilePath for each
 * process found by name. Failures are caught and turned into null or false, and some of them are
 * also logged as trace warnings.
 */
namespace Briteza.Phoenix.AppSwitcher.Utils
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using Briteza.Common.PInvokes;
    using Briteza.Common.PInvokes.Kernel32Types;

    public static class ProcessUtils
    {
        public static int? GetProcessId(IntPtr windowHandle)
        {
            try
            {
                var threadId = NativeMethods.GetWindowThreadProcessId(windowHandle, out var processId);
                // A thread id of 0 means the window is invalid or closed, so there is no process.
                return threadId == 0 ? null : (int?)processId;
            }
            catch (Exception)
            {
                // ignored
            }

            return null;
        }

        public static Process GetProcess(IntPtr windowHandle)
        {
            try
            {
                var processId = GetProcessId(windowHandle);
                // The process may exit between reading its id and looking it up, in which case
                // GetProcessById throws and the catch below turns that into null.
                return processId == null ? null : Process.GetProcessById(processId.Value);
            }
            catch (Exception)
            {
                // ignored
            }

            return null;
        }

        public static bool StartProcess(ProcessStartInfo processStartInfo)
        {
            if (processStartInfo == null)
                return false;

            try
            {
                // Only whether the launch succeeded is reported, so the Process object is disposed
                // at once while the started process keeps running. A null result, meaning no new
                // process was started, still counts as success.
                Process.Start(processStartInfo)?.Dispose();
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceWarning($"Failed to launch: {processStartInfo.FileName} with arguments: {processStartInfo.Arguments}\n{e}");
                // ignored
            }

            return false;
        }

        public static string GetExecutableFilePath(int processId)
        {
            var processHandle = IntPtr.Zero;
            try
            {
                // Only limited query access is requested, which is enough for
                // QueryFullProcessImageName. If the open fails, the handle stays zero, the query
                // below fails and the method returns null.
                processHandle = NativeMethods.OpenProcess(ProcessAccessFlags.QueryLimitedInformation, false, processId);

                const int maximalExecutableFilePathLength = 500;
                var buffer = new StringBuilder(maximalExecutableFilePathLength);
                // The length is passed in as the buffer capacity in characters and is written back
                // by the call. A path longer than 500 characters makes the call fail, so null is
                // returned.
                var length = (uint)maximalExecutableFilePathLength;
                return NativeMethods.QueryFullProcessImageName(processHandle, 0, buffer, ref length) ? buffer.ToString() : null;
            }
            catch (Exception e)
            {
                Trace.TraceWarning($"Failed to get executable file path for process with id: {processId}!\n{e}");
            }
            finally
            {
                try
                {
                    // Only a handle that OpenProcess actually returned is closed, so a failed open
                    // never passes zero to CloseHandle.
                    if (processHandle != IntPtr.Zero)
                        NativeMethods.CloseHandle(processHandle);
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            return null;
        }

        public static bool IsRunning(string processName, string executablePath = null)
        {
            if (string.IsNullOrWhiteSpace(processName))
                return false;

            try
            {
                var processes = Process.GetProcessesByName(processName);
                if (!string.IsNullOrWhiteSpace(executablePath))
                    return processes.FirstOrDefault(process => string.Equals(executablePath, GetExecutableFilePath(process.Id), StringComparison.OrdinalIgnoreCase)) != null;

                return processes.Length > 0;
            }
            catch (Exception e)
            {
                Trace.TraceWarning($"Failed to check if '{processName}' is running!\n{e}");
            }

            return false;
        }
    }
}
