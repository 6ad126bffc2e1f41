/*
 * Inspects top-level windows: it activates them, tests visibility including DWM cloaking, reads
 * taskbar-related extended styles, follows last-active popups, and reads class names, titles and
 * executable paths. For windows of the ApplicationFrameWindow class, it first looks for a child
 * window owned by another process with an AppX path. If there is none, it falls back to a title
 * match among top-level CoreWindow windows and reports that the result is uncertain. Path lookups
 * go through ProcessUtils, and failures become null or false, mostly with a trace warning.
 */
namespace Briteza.Phoenix.AppSwitcher.Utils
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Text;
    using Briteza.Common.PInvokes;

    public static class WindowUtils
    {
        /// <summary>
        /// This is the extended style bit that marks a window as not activatable, and
        /// IsShownOnWindowsTaskbar treats such windows as not shown.
        /// </summary>
        private const long WsExNoActivate = 0x08000000;

        public static bool ActivateWindow(IntPtr windowHandle)
        {
            if (windowHandle == IntPtr.Zero)
                return false;

            // restore window, if it is minimized
            if (NativeMethods.IsIconic(windowHandle))
            {
                // restore window
                if (!NativeMethods.PostMessage(windowHandle, NativeMethods.WmSyscommand, new IntPtr(NativeMethods.ScRestore), IntPtr.Zero))
                {
                    // A Win32Exception created without arguments takes the last Win32 error, so it
                    // has to be built right after the failed call. The restore is posted rather
                    // than sent, so activation below runs without waiting for it.
                    var error = new Win32Exception();
                    Trace.TraceWarning($"Failed to restore window: {windowHandle}!\n{error}");
                }
            }

            // activate window
            if (!NativeMethods.SetForegroundWindow(windowHandle))
            {
                var error = new Win32Exception();
                // SetForegroundWindow can be refused by the system's foreground rules, and that
                // refusal is reported as false.
                Trace.TraceWarning($"Failed to set foreground window to: {windowHandle}!\n{error}");
                return false;
            }

            return true;
        }

        public static bool IsWindowVisible(IntPtr windowHandle)
        {
            if (!NativeMethods.IsWindowVisible(windowHandle))
                return false;

            // A cloaked window passes IsWindowVisible yet is not drawn, so any nonzero cloak
            // reason counts as not visible.
            NativeMethods.DwmGetWindowAttribute(windowHandle, DwmApiTypes.WindowAttributes.Cloaked, out uint cloakedReason, sizeof(uint));
            return cloakedReason == 0;
        }

        public static bool IsShownOnWindowsTaskbar(IntPtr windowHandle)
        {
            // see https://msdn.microsoft.com/en-us/library/windows/desktop/ff700543(v=vs.85).aspx
            var windowLongPtr = NativeMethods.GetWindowLongPtr(windowHandle, NativeMethods.GwlExstyle);
            // A tool window is excluded in the same way as a window with the no-activate style. No
            // other style bit is checked, so every other window counts as shown.
            if (((long) windowLongPtr & NativeMethods.WsExToolWindow) == NativeMethods.WsExToolWindow)
                return false;

            if (((long)windowLongPtr & WsExNoActivate) == WsExNoActivate)
                return false;

            return true;
        }

        /// <summary>
        /// Determines whether or not the specified window is the last active window for its root application window.
        /// </summary>
        /// <remarks>
        /// Inspired by https://blogs.msdn.microsoft.com/oldnewthing/20071008-00/?p=24863.
        /// </remarks>
        /// <param name="windowHandle">The window handle to check.</param>
        /// <returns><c>true</c> if the specified window is the last active window for its root application window; otherwise, <c>false</c>.</returns>
        public static bool IsLastActiveWindow(IntPtr windowHandle)
        {
            // get root owner window
            var rootOwnerWindowHandle = NativeMethods.GetAncestor(windowHandle, NativeMethods.GetRootOwner);

            // go up the window hierarchy tree to get the last active window
            IntPtr lastActiveWindowHandle;
            // The walk starts at the root owner. GetLastActivePopup returns the window itself when
            // it has no popup. For example, if root R has a hidden last popup P whose last popup Q
            // is visible, the loop visits R, then P, then Q, and only Q counts as last active.
            var currentRootOwnerWindowHandle = rootOwnerWindowHandle;
            while (true)
            {
                lastActiveWindowHandle = NativeMethods.GetLastActivePopup(currentRootOwnerWindowHandle);
                if (IsWindowVisible(lastActiveWindowHandle))
                    break;

                // A window that is its own last popup ends the walk even when it is not visible,
                // so the loop cannot cycle on it.
                if (currentRootOwnerWindowHandle == lastActiveWindowHandle)
                    break;
                currentRootOwnerWindowHandle = lastActiveWindowHandle;
            }

            return lastActiveWindowHandle == windowHandle;
        }

        public static bool IsWindowsStoreSandbox(this IntPtr windowHandle)
        {
            // The ApplicationFrameWindow class identifies the frame window that hosts a Store app;
            // the other helpers take such a frame as their input.
            return string.Equals(GetClassName(windowHandle), "ApplicationFrameWindow", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsUniversalWindowsPlatformApplicationWindow(IntPtr windowHandle)
        {
            return string.Equals(GetClassName(windowHandle), "Windows.UI.Core.CoreWindow", StringComparison.OrdinalIgnoreCase);
        }

        public static string GetClassName(IntPtr windowHandle)
        {
            var buffer = new StringBuilder(256);
            try
            {
                NativeMethods.GetClassName(windowHandle, buffer, buffer.Capacity);
                return buffer.ToString();
            }
            catch (Exception e)
            {
                Trace.TraceWarning($"Unable to get class name for {windowHandle}!\n{e}");
            }

            return null;
        }

        public static string GetTitle(IntPtr windowHandle)
        {
            var buffer = new StringBuilder(255);
            try
            {
                NativeMethods.GetWindowTextW(windowHandle, buffer, buffer.Capacity);
                return buffer.ToString();
            }
            catch (Exception e)
            {
                Trace.TraceWarning($"Unable to get window text for {windowHandle}!\n{e}");
            }

            return null;
        }

        public static string GetExecutableFilePath(IntPtr windowHandle)
        {
            try
            {
                var processId = ProcessUtils.GetProcessId(windowHandle);
                return processId == null ? null : ProcessUtils.GetExecutableFilePath(processId.Value);
            }
            catch (Exception e)
            {
                Trace.TraceWarning($"Failed to get executable file path for window: {windowHandle}!\n{e}");
            }

            return null;
        }

        public static string GetWindowsStoreAppExecutableFilePath(IntPtr applicationFrameWindowHandle, out bool certain)
        {
            // The certain flag tells the caller whether the path came from a hosted child window
            // (true) or from a title-based guess (false). The guess may be an empty string when
            // nothing matched.
            var executablePath = GetUniversalWindowsPlatformApplicationExecutablePath(applicationFrameWindowHandle);
            if (string.IsNullOrWhiteSpace(executablePath))
            {
                executablePath = GetLikelyUniversalWindowsPlatformApplicationExecutablePath(applicationFrameWindowHandle);
                certain = false;
            }
            else
            {
                certain = true;
            }

            return executablePath;
        }

        private static string GetUniversalWindowsPlatformApplicationExecutablePath(IntPtr applicationFrameWindowHandle)
        {
            // get list of all child windows
            var childWindows = new List<IntPtr>();
            // The callback returns true for every window, so the enumeration collects all
            // descendants of the frame.
            NativeMethods.EnumChildWindows(applicationFrameWindowHandle, (handle, param) =>
            {
                childWindows.Add(handle);
                return true;
            }, IntPtr.Zero);

            // check if there is a child window that doesn't belong to the same thread or process
            NativeMethods.GetWindowThreadProcessId(applicationFrameWindowHandle, out var processId);
            foreach (var handle in childWindows)
            {
                NativeMethods.GetWindowThreadProcessId(handle, out var pid);
                // A child window owned by a process other than the frame's points to the hosted
                // app. Only AppX paths are accepted, so other foreign children are skipped.
                if (processId != pid)
                {
                    var executablePath = GetExecutableFilePath(handle);
                    if (PathUtils.IsAppXPath(executablePath))
                        return executablePath;
                }
            }

            return null;
        }

        private static string GetLikelyUniversalWindowsPlatformApplicationExecutablePath(IntPtr applicationFrameWindowHandle)
        {
            var sandboxTitle = GetTitle(applicationFrameWindowHandle);
            var executableFilePath = string.Empty;
            // Only root-owned CoreWindow windows are considered. The frame title must either equal
            // the window title or end with "- " followed by it; for example, "Doc - Photos"
            // matches a window titled "Photos". Returning false stops the enumeration at the first
            // window whose path is an AppX path.
            NativeMethods.EnumWindows((handle, param) =>
            {
                if (!IsUniversalWindowsPlatformApplicationWindow(handle))
                    return true;

                var rootOwnerWindow = NativeMethods.GetAncestor(handle, NativeMethods.GetRootOwner);
                if (handle != rootOwnerWindow)
                    return true;

                var windowTitle = GetTitle(handle);
                if (!string.Equals(sandboxTitle, windowTitle, StringComparison.Ordinal) && !sandboxTitle.EndsWith("- " + windowTitle, StringComparison.Ordinal))
                    return true;

                var path = GetExecutableFilePath(handle);
                if (!PathUtils.IsAppXPath(path))
                    return true;
                
                executableFilePath = path;
                return false;
            }, IntPtr.Zero);
            // When no window matched, the initial empty string is returned rather than null.
            return executableFilePath;
        }
    }
}
