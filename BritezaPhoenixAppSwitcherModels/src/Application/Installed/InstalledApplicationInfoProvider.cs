/*
 * Builds and serves an in-memory list of installed applications, but only while the pin search
 * mode flag is on. Construction starts a background scan of the shell apps folder. Each refresh
 * requests cancellation of any running scan and starts a new worker, which writes into the shared
 * dictionary under _cacheLock and raises InstalledApplicationsUpdated if it stored anything.
 * Queries run on the thread pool, filter and sort a copy taken under the same lock, then load
 * missing icons on the UI dispatcher. Disposal only signals cancellation to a running scan.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Autofac;
using Microsoft.WindowsAPICodePack.Shell;
using Briteza.Common.Logging;
using Briteza.Common.Utils;
using Briteza.Phoenix.AppSwitcher.Models.Caches.Icon;
using Briteza.Phoenix.AppSwitcher.Models.Tiles;
using Briteza.Phoenix.Core.Features;

namespace Briteza.Phoenix.AppSwitcher.Models.Application.Installed
{
	public class InstalledApplicationInfoProvider : DisposableBase, IInstalledApplicationInfoProvider
	{
		private const string ClassId = nameof(InstalledApplicationInfoProvider);

		private readonly ILog _log;
		/// <summary>
		/// _cacheLock guards _installedApps between scan workers and queries; _workerLock
		/// serialises replacing _refreshWorker when refreshes overlap.
		/// </summary>
		private readonly object _cacheLock;
		private readonly object _workerLock;
		private readonly IIconCache _iconCache;
		private readonly IFeatureFlagsRouter _router;

		/// <summary>
		/// Keyed by package install path for packaged apps and by target path for exe shortcuts. A
		/// later entry with the same key overwrites the earlier one, and entries are never removed.
		/// </summary>
		private readonly Dictionary<string, ApplicationTile> _installedApps;
		private BackgroundWorker _refreshWorker;

		public event EventHandler InstalledApplicationsUpdated;

		public InstalledApplicationInfoProvider(
			ILog log,
			IIconCache iconCache,
			IFeatureFlagsRouter router)
		{
			_log = log;
			_iconCache = iconCache;
			_router = router;

			_cacheLock = new object();
			_workerLock = new object();

			_installedApps = new Dictionary<string, ApplicationTile>();

			// Schedule first refresh
			RefreshInstalledApplications();
		}

		/// <summary>
		/// The previous worker is not waited on; it stops at its own next CancellationPending
		/// check, which it reads from the sender passed to its handler.
		/// </summary>
		public void RefreshInstalledApplications()
		{
			// Short-circuit; search mode not enabled
			if (!_router.AppSwitcherPinSearchMode) return;

			lock (_workerLock)
			{
				if (_refreshWorker is not null && _refreshWorker.IsBusy)
				{
					_refreshWorker.CancelAsync();
				}

				_refreshWorker = new BackgroundWorker
				{
					WorkerSupportsCancellation = true
				};
				_refreshWorker.DoWork += OnRefreshWorkerDoWork;
				_refreshWorker.RunWorkerAsync();
			}
		}

		/// <summary>
		/// When the flag is off this returns null rather than an empty sequence. A predicate that
		/// throws is logged and treated as no match for that tile.
		/// </summary>
		public async Task<IEnumerable<ApplicationTile>> GetInstalledApplications(
			Func<ApplicationTile, bool> predicate = null,
			int? maxResults = null)
		{
			// Short-circuit; search mode not enabled
			if (!_router.AppSwitcherPinSearchMode) return default;

			return await Task.Run(() =>
			{
				IEnumerable<ApplicationTile> subset;
				lock (_cacheLock)
				{
					if (predicate is not null)
					{
						subset = _installedApps
							.Where(pair =>
							{
								try
								{
									return predicate(pair.Value);
								}
								catch (Exception e)
								{
									_log.ErrorCallerData(
										ClassId,
										$"Predicate threw exception for app: {pair.Value}",
										e
									);

									return false;
								}
							})
							.Select(pair => pair.Value)
							.OrderBy(tile => tile.Title)
							.ToList();
					}
					else
					{
						subset = _installedApps.Values
							.OrderBy(tile => tile.Title)
							.ToList();
					}
				}

				// A negative cap (e.g. -1) means no limit; 0 yields an empty result. The ordered
				// list was taken under the lock, so Take runs on a copy of the cache.
				if (maxResults.HasValue && maxResults > -1)
				{
					subset = subset.Take(maxResults.Value);
				}

				// Load icons
				if (subset.Any())
				{
					// The icon is assigned on the tile held in the cache, so a later query finds
					// it already set. Invoke blocks this pool thread until the UI thread finishes.
					// Without a current Application the icon stays null.
					foreach (ApplicationTile app in subset)
					{
						if (app.Icon is null)
						{
							// No icon yet; get it from the icon cache
							System.Windows.Application.Current?.Dispatcher?.Invoke(() =>
							{
								return app.Icon = _iconCache.GetOrCreateIcon(app.ExecutablePath, IntPtr.Zero);
							});
						}
					}
				}

				return subset;
			}).ConfigureAwait(false);
		}

		protected override void Dispose(bool disposeManaged)
		{
			base.Dispose(disposeManaged);

			// Short-circuit; search mode not enabled
			if (!_router.AppSwitcherPinSearchMode) return;

			// This only requests cancellation; DoWork may keep running until its next check.
			if (disposeManaged && _refreshWorker is not null && _refreshWorker.IsBusy)
			{
				_refreshWorker.CancelAsync();
			}
		}

		private void OnRefreshWorkerDoWork(object sender, DoWorkEventArgs args)
		{
			bool raiseUpdatedEvent = false;
			// Falls back to the current field if the sender is not a BackgroundWorker.
			BackgroundWorker worker = sender as BackgroundWorker ?? _refreshWorker;

			try
			{
				// Show all applications!
				using (IKnownFolder appsFolder = KnownFolderHelper.FromParsingName("shell:appsfolder"))
				{
					if (appsFolder is not null)
					{
						foreach (ShellObject app in appsFolder)
						{
							if (app is null) continue;

							try
							{
								if (worker.CancellationPending) break;

								// First, check if this a 'real' application by looking for a package path (packaged Universal Applications)
								// https://learn.microsoft.com/en-us/windows/win32/properties/props-system-appusermodel-packageinstallpath
								string installPath = app.Properties
									.GetProperty("System.AppUserModel.PackageInstallPath")
									?.ValueAsObject
									?.ToString();

								// A non-empty package install path marks a packaged app, which is
								// stored under that path and skips the shortcut branch.
								if (!string.IsNullOrWhiteSpace(installPath))
								{
									if (worker.CancellationPending) break;
									lock (_cacheLock)
									{
										// Note: shell:appsfolder is a virtual special folder that mounts the parsing names of every installed app
										// It is not the real folder and contains items that are no longer relevant, like uninstalled UWP applications
										string shellAppFolder = $"shell:appsfolder\\{app.ParsingName}";
										string appPath = null;
										// The executable is the first top-level .exe that GetFiles
										// returns. If the folder is missing or holds none, the
										// path becomes app.exe inside the install path, whether or
										// not that file exists.
										if (Directory.Exists(installPath))
										{
											appPath = Directory.GetFiles(installPath, "*.exe", SearchOption.TopDirectoryOnly)?.FirstOrDefault();
										}
										if (string.IsNullOrWhiteSpace(appPath))
										{
											appPath = Path.Combine(installPath, "app.exe");
										}

										ImageSource icon = null;
										// The thumbnail is read on the UI dispatcher; the
										// thumbnail is fetched on the UI thread and stored as the
										// tile icon.
										System.Windows.Application.Current?.Dispatcher?.Invoke(() =>
										{
											return icon = app.Thumbnail.ExtraLargeBitmapSource;
										});

										_installedApps[installPath] = new ApplicationTile(
											caption: app.Name,
											icon: icon,
											executablePath: appPath,
											processName: null,
											uri: shellAppFolder,
											args: null
										);
										raiseUpdatedEvent = true;
									}

									continue;
								}

								// For non-packaged items, only shortcuts whose target ends in
								// "exe" in any case are stored. For example, a target of
								// C:\Tools\foo.exe gives the process name foo, and its icon is
								// loaded later by a query.
								string appTargetParsing = app.Properties.System.Link.TargetParsingPath.Value;
								if (!string.IsNullOrWhiteSpace(appTargetParsing))
								{
									if (appTargetParsing.EndsWith("exe", StringComparison.OrdinalIgnoreCase))
									{
										if (worker.CancellationPending) break;
										lock (_cacheLock)
										{
											string processName = string.IsNullOrWhiteSpace(appTargetParsing)
												? string.Empty
												: Path.GetFileNameWithoutExtension(appTargetParsing);

											_installedApps[appTargetParsing] = new ApplicationTile(
												caption: app.Name,
												icon: null,
												executablePath: appTargetParsing,
												processName: processName,
												uri: null,
												args: app.Properties.System.Link.Arguments.Value
											);

											raiseUpdatedEvent = true;
										}
									}
								}
							}
							catch (Exception e)
							{
								// One failing item is logged as a warning, and the scan moves on
								// to the next item.
								_log.WarnCallerData(
									ClassId,
									$"Failed to cache application info for: {app.Name}",
									e
								);
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				_log.ErrorCallerData(ClassId, "Failed to refresh cache of installed applications!", err);
			}
			finally
			{
				// Raised on the worker thread from finally, so it fires after an outer failure or
				// a cancellation as long as at least one entry was written.
				if (raiseUpdatedEvent)
				{
					InstalledApplicationsUpdated?.Invoke(this, EventArgs.Empty);
				}
			}
		}
	}
}
