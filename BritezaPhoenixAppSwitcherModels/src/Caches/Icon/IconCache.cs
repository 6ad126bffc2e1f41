/*
 * Caches icons per executable path and per window handle, so repeated requests skip extraction.
 * GetOrCreateIcon tries the executable cache first and uses the window cache only when that
 * returns null. Each cache has its own lock and, on a miss, chooses the Windows Store or the
 * desktop provider to extract the icon. A one-shot timer fires hourly on a thread-pool thread,
 * drops entries not read for an hour, and restarts itself until the cache is disposed. Failed
 * extractions are not cached, so they are retried on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Media;
using Briteza.Common.Utils;
using Briteza.Phoenix.AppSwitcher.Models.IconProviders.DesktopApplication;
using Briteza.Phoenix.AppSwitcher.Models.IconProviders.WindowsStoreApplication;
using Briteza.Phoenix.AppSwitcher.Utils;

namespace Briteza.Phoenix.AppSwitcher.Models.Caches.Icon
{
    /// <summary>
    /// An icon cache for executables and windows.
    /// </summary>
    public class IconCache : DisposableBase, IIconCache
    {
        /// <summary>
        /// Both the trim period and the entry lifetime are one hour (60 × 60 × 1000 ms).
        /// </summary>
        private const int TrimIconCacheIntervalMs = 60 * 60 * 1000;

        /// <summary>
        /// An entry survives a trim only if it was read within the last hour, so an unused entry
        /// can linger up to almost two hours between trims.
        /// </summary>
        private const int CacheEntryTimeoutInMs = 60 * 60 * 1000;

        /// <summary>
        /// AutoReset is off, so each tick fires once and OnTrimIconCache restarts the timer; a slow
        /// trim cannot overlap the next one.
        /// </summary>
        private readonly Timer _trimIconCacheTimer;

        private readonly object _windowIconCacheLock;

        private readonly object _executableIconCacheLock;

        /// <summary>
        /// Each value pairs the icon with the UTC time it was last returned, and the trim reads
        /// that time.
        /// </summary>
        private readonly IDictionary<IntPtr, (ImageSource icon, DateTime lastAccessTime)> _windowIconCache;

        /// <summary>
        /// Keys are upper-cased paths, which makes lookups case-insensitive.
        /// </summary>
        private readonly IDictionary<string, (ImageSource icon, DateTime lastAccessTime)> _executableIconCache;

        private readonly DesktopAppIconProvider _desktopAppIconProvider;

        private readonly WindowsStoreAppIconProvider _windowsStoreAppIconProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="IconCache"/> class.
        /// </summary>
        public IconCache(DesktopAppIconProvider desktopAppIconProvider, WindowsStoreAppIconProvider windowsStoreAppIconProvider)
        {
            _desktopAppIconProvider = desktopAppIconProvider;
            _windowsStoreAppIconProvider = windowsStoreAppIconProvider;

            _windowIconCacheLock = new object();
            _executableIconCacheLock = new object();
            _windowIconCache = new Dictionary<IntPtr, (ImageSource icon, DateTime lastAccessTime)>();
            _executableIconCache = new Dictionary<string, (ImageSource icon, DateTime lastAccessTime)>();

            // With no SynchronizingObject, Elapsed runs on a thread-pool thread, which is why both
            // caches are touched only under their locks.
            _trimIconCacheTimer = new Timer(TrimIconCacheIntervalMs)
            {
                SynchronizingObject = null,
                AutoReset = false
            };
            _trimIconCacheTimer.Elapsed += OnTrimIconCache;
            _trimIconCacheTimer.Start();
        }

        /// <inheritdoc/>
        public ImageSource GetOrCreateIcon(string executablePath, IntPtr windowHandle)
        {
            // A path whose icon cannot be extracted falls through to the window handle; if both
            // fail the result is null.
            return GetIconFromExecutable(executablePath) ?? GetIconFromWindow(windowHandle);
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposeManaged)
        {
            // Base disposal runs first, so IsDisposed is already true when a pending trim checks
            // it.
            base.Dispose(disposeManaged);

            if (!disposeManaged)
            {
                // Nothing to dispose
                return;
            }

            _trimIconCacheTimer.Elapsed -= OnTrimIconCache;
            _trimIconCacheTimer.Stop();
            _trimIconCacheTimer.Dispose();
        }

        private ImageSource GetIconFromExecutable(string executablePath)
        {
            // The lock is held through extraction, so executable lookups run one at a time and the
            // same path is never extracted twice in parallel.
            lock (_executableIconCacheLock)
            {
                if (string.IsNullOrWhiteSpace(executablePath))
                {
                    return null;
                }

                // Executable has already been cached
                executablePath = executablePath.ToUpperInvariant();
                if (_executableIconCache.ContainsKey(executablePath))
                {
                    var entry = _executableIconCache[executablePath];
                    // A hit refreshes the access time, which postpones removal by the trim; the
                    // tuple is a value copy, so it must be written back.
                    if (entry.icon != null || entry.lastAccessTime != default)
                    {
                        entry.lastAccessTime = DateTime.UtcNow;
                        _executableIconCache[executablePath] = entry;
                        return entry.icon;
                    }
                }

                // Try to extract an icon from the executable
                var icon = executablePath.IsAppXPath()
                    ? _windowsStoreAppIconProvider.GetIconFromExecutable(executablePath)
                    : _desktopAppIconProvider.GetIconFromExecutable(executablePath);
                // Nothing is stored for a failed extraction, so the next call tries again.
                if (icon == null)
                {
                    return null;
                }

                // Cache the icon
                var newEntry = (icon, DateTime.UtcNow);
                // The key can already be present only with an entry the check above rejected, and
                // that entry is overwritten.
                if (_executableIconCache.ContainsKey(executablePath))
                {
                    _executableIconCache[executablePath] = newEntry;
                }
                else
                {
                    _executableIconCache.Add(executablePath, newEntry);
                }
                return icon;
            }
        }

        private ImageSource GetIconFromWindow(IntPtr windowHandle)
        {
            lock (_windowIconCacheLock)
            {
                // A zero handle stands for no window and returns null without touching the cache.
                if (windowHandle == IntPtr.Zero)
                {
                    return null;
                }

                // Window has already been cached
                if (_windowIconCache.ContainsKey(windowHandle))
                {
                    var entry = _windowIconCache[windowHandle];
                    if (entry.icon != null || entry.lastAccessTime != default)
                    {
                        entry.lastAccessTime = DateTime.UtcNow;
                        _windowIconCache[windowHandle] = entry;
                        return entry.icon;
                    }
                }

                // Try to extract an icon from the window
                var icon = windowHandle.IsWindowsStoreSandbox()
                    ? _windowsStoreAppIconProvider.GetIconFromWindow(windowHandle)
                    : _desktopAppIconProvider.GetIconFromWindow(windowHandle);
                // As with executables, a null icon is not cached.
                if (icon == null)
                {
                    return null;
                }

                // Cache the icon
                var newEntry = (icon, DateTime.UtcNow);
                if (_windowIconCache.ContainsKey(windowHandle))
                {
                    _windowIconCache[windowHandle] = newEntry;
                }
                else
                {
                    _windowIconCache.Add(windowHandle, newEntry);
                }
                return icon;
            }
        }

        /// <summary>
        /// Each cache is trimmed under its own lock, one after the other, so lookups on the other
        /// cache can proceed meanwhile.
        /// </summary>
        private void OnTrimIconCache(object sender, ElapsedEventArgs e)
        {
            lock (_executableIconCacheLock)
            {
                var utcNow = DateTime.UtcNow;
                // Iterates a snapshot, because removing from a dictionary while enumerating it
                // throws.
                foreach (var kvp in _executableIconCache.ToList())
                {
                    // Example: an entry read 59 minutes ago stays; one read 60 minutes ago or
                    // earlier is removed.
                    if (utcNow - kvp.Value.lastAccessTime < TimeSpan.FromMilliseconds(CacheEntryTimeoutInMs))
                    {
                        continue;
                    }

                    _executableIconCache.Remove(kvp.Key);
                }
            }

            lock (_windowIconCacheLock)
            {
                var utcNow = DateTime.UtcNow;
                foreach (var kvp in _windowIconCache.ToList())
                {
                    if (utcNow - kvp.Value.lastAccessTime < TimeSpan.FromMilliseconds(CacheEntryTimeoutInMs))
                    {
                        continue;
                    }

                    _windowIconCache.Remove(kvp.Key);
                }
            }

            // Skipping the restart after disposal keeps the timer from running again on a released
            // cache.
            if (IsDisposed)
            {
                // The cache has already been disposed
                return;
            }
            // Restarting here schedules the next trim one hour after this one finishes.
            _trimIconCacheTimer.Start();
        }
    }
}
