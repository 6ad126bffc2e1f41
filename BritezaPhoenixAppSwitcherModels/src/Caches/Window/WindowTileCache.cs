/*
 * Caches one WindowTile per window handle so repeated lookups skip rebuilding the icon and
 * executable path, while the title is still refreshed on every hit. Entries live in two
 * dictionaries: one for certain entries, and one for Store app windows whose executable path
 * lookup reported it could not be sure. GetOrCreateWindowTile reads through GetFromCache, rebuilds
 * missing, incomplete or stale entries with CreateWindowTile, and stores them through AddToCache.
 * A one-shot timer trims entries each hour and re-arms itself after every trim until disposal. All
 * dictionary access is guarded by one lock object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using Briteza.Common.PInvokes;
using Briteza.Common.Utils;
using Briteza.Phoenix.AppSwitcher.Models.Caches.Icon;
using Briteza.Phoenix.AppSwitcher.Models.Tiles;
using Briteza.Phoenix.AppSwitcher.Utils;

namespace Briteza.Phoenix.AppSwitcher.Models.Caches.Window
{
    public class WindowTileCache : DisposableBase, IWindowTileCache
    {
        private const int TrimWindowCacheIntervalMs = 3600000; // Every hour

        private readonly IIconCache _iconCache;
        private readonly object _windowCacheLock;
        private readonly Timer _trimWindowCacheTimer;
        /// <summary>
        /// Entries whose executable path was resolved with certainty; GetFromCache looks here
        /// first.
        /// </summary>
        private readonly IDictionary<IntPtr, WindowTile> _windowCache;
        /// <summary>
        /// Entries built when the Store app path lookup returned certain = false; a later certain
        /// rebuild for the same handle removes the entry here.
        /// </summary>
        private readonly IDictionary<IntPtr, WindowTile> _uncertainWindowCache;
        
        public WindowTileCache(IIconCache iconCache)
        {
            _iconCache = iconCache;
            _windowCacheLock = new object();
            _windowCache = new Dictionary<IntPtr, WindowTile>();
            _uncertainWindowCache = new Dictionary<IntPtr, WindowTile>();
            // AutoReset false fires Elapsed once per Start, and OnTrimWindowCache calls Start
            // again when done, so two trims never overlap even if one runs past an hour. With no
            // synchronizing object, Elapsed runs on a thread pool thread, which is why the trim
            // takes the same lock as lookups.
            _trimWindowCacheTimer = new Timer(TrimWindowCacheIntervalMs)
            {
                SynchronizingObject = null,
                AutoReset = false,
            };

            _trimWindowCacheTimer.Elapsed += OnTrimWindowCache;
            _trimWindowCacheTimer.Start();
        }

        public WindowTile GetOrCreateWindowTile(IntPtr windowHandle)
        {
            // The helpers lock the same object again; Monitor locks are reentrant, so the nested
            // locks do not block.
            lock (_windowCacheLock)
            {
                // Check for window in cache
                var cachedWindowTile = GetFromCache(windowHandle, out var cachedCertainly);

                // A cached tile without an icon counts as a miss, so it is rebuilt and the icon
                // lookup is tried again.
                if (cachedWindowTile?.Icon == null)
                    cachedWindowTile = null;

                var windowsStoreApp = WindowUtils.IsWindowsStoreSandbox(windowHandle);
                // An uncertain Store app entry is reused only while its window is minimized;
                // otherwise it is dropped and rebuilt, which may now resolve the path with
                // certainty and move the tile into the certain cache.
                if (cachedWindowTile != null && windowsStoreApp && !cachedCertainly && !NativeMethods.IsIconic(windowHandle))
                    cachedWindowTile = null;

                // Check that executable file path is the same as cache 
                var executablePath = windowsStoreApp
                    ? WindowUtils.GetWindowsStoreAppExecutableFilePath(windowHandle, out _)
                    : WindowUtils.GetExecutableFilePath(windowHandle);

                // Cache is good, but update title since it can change at any time
                if (cachedWindowTile != null && string.Equals(executablePath, cachedWindowTile.ExecutablePath, StringComparison.OrdinalIgnoreCase))
                {
                    // A matching path means the handle still belongs to the same program; a
                    // mismatch, such as a handle now used by another process, falls through to a
                    // fresh tile below.
                    var title = WindowUtils.GetTitle(windowHandle);
                    if (string.IsNullOrWhiteSpace(title))
                        title = cachedWindowTile.ProcessName;
                    
                    cachedWindowTile.Title = title;
                    return cachedWindowTile;
                }

                // Create window tile
                var windowTile = CreateWindowTile(windowHandle, out var certain);
                AddToCache(windowTile, certain);
                return windowTile;
            }
        }

        protected override void Dispose(bool disposeManaged)
        {
            base.Dispose(disposeManaged);

            if (!disposeManaged)
                return;

            // The handler is removed and the timer stopped before disposal so this instance
            // schedules no further trims; when disposeManaged is false the timer is left alone.
            _trimWindowCacheTimer.Elapsed -= OnTrimWindowCache;
            _trimWindowCacheTimer.Stop();
            _trimWindowCacheTimer.Dispose();
        }

        /// <summary>
        /// certain stays true for ordinary windows; only the Store app path lookup can set it to
        /// false. A blank path gives an empty process name, and a blank title falls back to the
        /// process name, so "C:\Apps\Editor.exe" with an untitled window yields the title "Editor".
        /// </summary>
        private WindowTile CreateWindowTile(IntPtr windowHandle, out bool certain)
        {
            certain = true;
            var executablePath = WindowUtils.IsWindowsStoreSandbox(windowHandle)
                ? WindowUtils.GetWindowsStoreAppExecutableFilePath(windowHandle, out certain)
                : WindowUtils.GetExecutableFilePath(windowHandle);

            var processName = !string.IsNullOrWhiteSpace(executablePath)
                ? Path.GetFileNameWithoutExtension(executablePath)
                : string.Empty;

            var icon = _iconCache.GetOrCreateIcon(executablePath, windowHandle);
            var title = WindowUtils.GetTitle(windowHandle);

            if (string.IsNullOrWhiteSpace(title))
                title = processName;

            return new WindowTile(windowHandle, title, icon, executablePath, processName);
        }

        private void AddToCache(WindowTile windowTile, bool certain)
        {
            lock (_windowCacheLock)
            {
                var windowHandle = windowTile.Handle;

                // A certain tile removes the handle from the uncertain dictionary and is added to,
                // or replaces the entry in, the certain one.
                if (certain)
                {
                    _uncertainWindowCache.Remove(windowHandle);

                    if (_windowCache.ContainsKey(windowHandle))
                        _windowCache[windowHandle] = windowTile;
                    else
                        _windowCache.Add(windowHandle, windowTile);
                }
                else
                {
                    if (_uncertainWindowCache.ContainsKey(windowHandle))
                        _uncertainWindowCache[windowHandle] = windowTile;
                    else
                        _uncertainWindowCache.Add(windowHandle, windowTile);
                }
            }
        }

        /// <summary>
        /// Returns the certain entry if present, else the uncertain one with certain set to false,
        /// else null with certain left true.
        /// </summary>
        private WindowTile GetFromCache(IntPtr windowHandle, out bool certain)
        {
            lock (_windowCacheLock)
            {
                certain = true;
                if (_windowCache.ContainsKey(windowHandle))
                    return _windowCache[windowHandle];

                if (_uncertainWindowCache.ContainsKey(windowHandle))
                {
                    certain = false;
                    return _uncertainWindowCache[windowHandle];
                }

                return null;
            }
        }

        /// <summary>
        /// Keeps an entry only while the handle still names a window and its current executable
        /// path equals the cached one, ignoring case; a destroyed window or a handle now owned by
        /// another program is evicted.
        /// </summary>
        private bool ShouldKeepCached(IntPtr windowHandle, string cachedExecutablePath)
        {
            var windowExists = NativeMethods.IsWindow(windowHandle);
            var executablePath = WindowUtils.IsWindowsStoreSandbox(windowHandle)
                ? WindowUtils.GetWindowsStoreAppExecutableFilePath(windowHandle, out _)
                : WindowUtils.GetExecutableFilePath(windowHandle);
            
            var samePath = string.Equals(cachedExecutablePath, executablePath, StringComparison.OrdinalIgnoreCase);
            return windowExists && samePath;
        }

        private void OnTrimWindowCache(object sender, ElapsedEventArgs e)
        {
            lock (_windowCacheLock)
            {
                // Values are copied with ToList because removing from a dictionary while
                // enumerating its live Values collection throws.
                foreach (var windowTile in _windowCache.Values.ToList())
                {
                    if (!ShouldKeepCached(windowTile.Handle, windowTile.ExecutablePath))
                        _windowCache.Remove(windowTile.Handle);
                }

                foreach (var windowTile in _uncertainWindowCache.Values.ToList())
                {
                    if (!ShouldKeepCached(windowTile.Handle, windowTile.ExecutablePath))
                        _uncertainWindowCache.Remove(windowTile.Handle);
                }
            }

            // Re-arms the one-shot timer; the IsDisposed check keeps a trim that finishes after
            // disposal from starting a disposed timer.
            if (!IsDisposed)
                _trimWindowCacheTimer.Start();
        }
    }
}
