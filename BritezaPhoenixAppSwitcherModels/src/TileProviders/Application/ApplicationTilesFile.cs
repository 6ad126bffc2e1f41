/*
 * Persists the list of application tiles as indented JSON in applications.json inside the app
 * switcher directory. The constructor makes sure the folder and the file exist, so Read and Write
 * can assume the path is present. Read returns an empty list instead of failing, and Write
 * replaces the whole file and reports success as a bool. One lock per instance serializes
 * Initialize, Read and Write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Briteza.Common.Extensions;
using Briteza.Common.Logging;
using Briteza.Common.Utils;
using Briteza.Phoenix.AppSwitcher.Models.Tiles;
using Briteza.Phoenix.Core.Utils;

namespace Briteza.Phoenix.AppSwitcher.Models.TileProviders.Application
{
    public class ApplicationTilesFile : DisposableBase, IApplicationTilesFile
    {
        private const string ClassId = nameof(ApplicationTilesFile);
        private const string FileName = "applications.json";

        private readonly ILog _logger;
        private readonly object _lock = new object();

        public ApplicationTilesFile(ILog logger)
        {
            _logger = logger;
            Initialize();
        }

        public string FilePath
        {
            // Built on every access from Paths.AppSwitcherDirectory, so it follows whatever that
            // property returns.
            get { return Path.Combine(Paths.AppSwitcherDirectory, FileName); }
        }

        public IEnumerable<ApplicationTile> Read()
        {
            lock (_lock)
            {
                _logger.TraceCallerData(ClassId);
                var returnValue = new List<ApplicationTile>();

                try
                {
                    var json = File.ReadAllText(FilePath);
                    // An empty file, as created by Initialize, deserializes to null, which the
                    // check below turns into an empty list.
                    var applicationTiles = JsonConvert.DeserializeObject<List<ApplicationTile>>(json);
                    if (applicationTiles != null)
                        returnValue = applicationTiles;
                }
                catch (Exception ex)
                {
                    // Missing-file, IO and JSON errors are logged, and the empty list is returned.
                    _logger?.ErrorCallerData(ClassId, $"Error reading applications. File: {FilePath}", ex);
                }

                return returnValue;
            }
        }

        public bool Write(IEnumerable<ApplicationTile> applicationTiles)
        {
            lock (_lock)
            {
                _logger.TraceCallerData(ClassId);

                try
                {
                    // Overwrites the file with the full serialized list; any IO or serialization
                    // error is logged and reported as false rather than thrown.
                    File.WriteAllText(FilePath, JsonConvert.SerializeObject(applicationTiles, Formatting.Indented));
                    return true;
                }
                catch (Exception ex)
                {
                    _logger?.ErrorCallerData(ClassId, $"Error writing applications. File: {FilePath}", ex);
                    return false;
                }
            }
        }

        private void Initialize()
        {
            lock (_lock)
            {
                _logger.TraceCallerData(ClassId);

                try
                {
                    // An existing file is left untouched, so saved tiles survive restarts.
                    if (File.Exists(FilePath))
                        return;

                    Paths.AppSwitcherDirectory.CreateDirectory();
                    // File.Create returns an open stream; disposing it at once releases the handle
                    // so later reads and writes can open the file.
                    File.Create(FilePath).Dispose();
                }
                catch (Exception ex)
                {
                    _logger?.ErrorCallerData(ClassId, "Error initializing application tiles file.", ex);
                }
            }
        }
    }
}
