/*
 * Stores display setups as an indented JSON list in a single file. The list has one entry per
 * display device name, and each entry holds a map from tracker serial number to offset. Every load
 * and every save reads the whole file. A save then replaces the matching entry and rewrites the
 * file. Device names are matched case-insensitively. Read failures surface as
 * LoadFromStorageException and write failures as PersistToStorageException, while invalid save
 * arguments throw argument exceptions directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Briteza.Common.Extensions;
using Briteza.Common.Logging;
using Briteza.Common.Models.Displays;
using Briteza.Common.Utils;
using Briteza.EyeTracking.Configuration.DisplaySetup;
using Briteza.EyeTracking.Configuration.Storage;
using Briteza.EyeTracking.Configuration.Util;
using Briteza.EyeTracking.Configuration.Util.Exceptions.Storage;
using Briteza.EyeTracking.Core.EyeTracker.DeviceInformation;
using Briteza.EyeTracking.Core.EyeTracker.StreamEngine;
using Briteza.EyeTracking.Core.Utils.Extensions;

namespace Briteza.EyeTracking.Configuration.StreamEngine
{
  /// <summary>
  /// An internal implementation detail of <see cref="IDisplaySetupStorage"/>.
  /// Persists and organizes display setup data in a single configuration file under the user's application data folder,
  /// with one entry per display holding the eye tracker offsets by serial number.
  /// </summary>
  internal class StreamEngineDisplaySetupStorage : DisposableBase, IDisplaySetupStorage
  {
    private const string ClassId = nameof(StreamEngineDisplaySetupStorage);

    private readonly ILog _log;
    private readonly string _displaySetupConfigFilePath = Paths.DisplaySetupConfigFilePath;

    internal StreamEngineDisplaySetupStorage(ILog log)
    {
      _log = log;

      // The constructor creates the directory, so a folder that cannot be created makes
      // construction fail with LoadFromStorageException.
      Initialize();
    }

    #region Interface

    public DisplaySetupData Load(string deviceName, string eyeTrackerSerialNumber)
    {
      _log.DebugCallerData(ClassId, $"{nameof(DeviceName)}='{deviceName}', {nameof(EyeTrackerSerialNumber)}='{eyeTrackerSerialNumber}'");

      return LoadDisplay(deviceName, eyeTrackerSerialNumber);
    }

    public void Save(DisplaySetupData data)
    {
      _log.DebugCallerData(ClassId);

      SaveToFile(data);
    }

    protected override void Dispose(bool disposeManaged)
    {
      _log.DebugCallerData(ClassId);

      base.Dispose(disposeManaged);
    }

    #endregion

    private const string DeviceName = nameof(DeviceName);
    private const string EyeTrackerSerialNumber = nameof(EyeTrackerSerialNumber);

    private void Initialize()
    {
      try
      {
        if (!Directory.Exists(Paths.DisplaySetupDirectory))
        {
          Directory.CreateDirectory(Paths.DisplaySetupDirectory);
        }
      }
      catch (Exception ex)
      {
        var message = $"Failed to create display configuration folder! [{nameof(Paths.DisplaySetupDirectory)} = {Paths.DisplaySetupDirectory}]";
        _log.ErrorCallerData(ClassId, message, ex);
        throw new LoadFromStorageException(message, ex);
      }
    }

    private void SaveToFile(DisplaySetupData data)
    {
      _log.TraceCallerData(ClassId);

      var display = data.Display;
      var serialNumber = data.EyeTrackerSerialNumber;
      var offset = data.Offset;

      // Validation runs outside the try block, so bad arguments surface as ArgumentNullException
      // or ArgumentException instead of being wrapped in PersistToStorageException.
      ValidateSaveData(display, serialNumber);

      try
      {
        // A missing file yields an empty list, and a null result from deserialization is also
        // replaced with an empty list.
        var configs = LoadAll() ?? new List<DisplayConfiguration>();

        var offsets = new Dictionary<string, Offset> { { serialNumber, offset } };

        // Example: the file holds an entry for DISPLAY1 with offsets {A}. Saving display1 with
        // serial B matches that entry case-insensitively, keeps A and adds B, and the entry is
        // replaced by one with the new display object and offsets {A, B}. Saving with serial A
        // instead overwrites A's offset.
        var existingConfig = configs.FirstOrDefault(e => string.Equals(e.Display?.DeviceName, display.DeviceName,
                                                     StringComparison.OrdinalIgnoreCase));
        if (existingConfig != null)
        {
          offsets = existingConfig.EyeTrackerOffsets;
          offsets[serialNumber] = offset;
        }

        var config = new DisplayConfiguration(display, offsets);

        // When there was no match, removing null changes nothing. The new entry goes to the end of
        // the list, so an entry moves to the end of the file each time it is saved.
        configs.Remove(existingConfig);
        configs.Add(config);

        // The whole list is rewritten on every save, not only the changed entry.
        File.WriteAllText(_displaySetupConfigFilePath,
                              configs.ToJsonIndented());
      }
      catch (Exception ex)
      {
        var message = $"Failed to store display configuration! [{nameof(Storage)} = {_displaySetupConfigFilePath}]";
        _log.ErrorCallerData(ClassId, message, ex);
        throw new PersistToStorageException(message, ex);
      }
    }

    private IList<DisplayConfiguration> LoadAll()
    {
      _log.TraceCallerData(ClassId);

      IList<DisplayConfiguration> result = new List<DisplayConfiguration>();

      try
      {
        // A missing file is not an error; the result stays an empty list.
        if (File.Exists(_displaySetupConfigFilePath))
          result = File.ReadAllText(_displaySetupConfigFilePath)
                       .FromJson<List<DisplayConfiguration>>();
      }
      catch (Exception ex)
      {
        var message = $"Failed to load display configuration! [{nameof(Storage)} = {_displaySetupConfigFilePath}]";
        _log.ErrorCallerData(ClassId, message, ex);
        throw new LoadFromStorageException(message, ex);
      }

      return result;
    }

    private DisplayConfiguration LoadDisplay(string deviceName)
    {
      _log.TraceCallerData(ClassId);

      try
      {
        var configs = LoadAll();

        // If the file holds more than one entry for a name, the first match wins.
        return configs?.FirstOrDefault(e => string.Equals(e.Display?.DeviceName, deviceName,
                                                          StringComparison.OrdinalIgnoreCase));
      }
      catch (Exception ex)
      {
        var message = $"Failed to load display configuration! [{nameof(Storage)} = {_displaySetupConfigFilePath}]";
        _log.ErrorCallerData(ClassId, message, ex);
        throw new LoadFromStorageException(message, ex);
      }
    }

    private DisplaySetupData LoadDisplay(string deviceName, string eyeTrackerSerialNumber)
    {
      _log.TraceCallerData(ClassId);

      try
      {
        var config = LoadDisplay(deviceName);

        // A display with no stored entry gives null rather than an exception.
        if (config == null)
          return null;

        return DisplayConfigurationToData(config, eyeTrackerSerialNumber);
      }
      catch (Exception ex)
      {
        var message = $"Failed to load display setup data! [{nameof(Storage)} = {_displaySetupConfigFilePath}]";
        _log.ErrorCallerData(ClassId, message, ex);
        throw new LoadFromStorageException(message, ex);
      }
    }

    /// <summary>
    /// A display cannot be saved without a device name and monitor ID, or with a zero or negative
    /// width or height.
    /// </summary>
    private void ValidateSaveData(Display display, string eyeTrackerSerialNumber)
    {
      if (display == null)
        throw new ArgumentNullException(nameof(display));
      if (string.IsNullOrWhiteSpace(eyeTrackerSerialNumber))
        throw new ArgumentNullException(nameof(eyeTrackerSerialNumber));
      if (string.IsNullOrWhiteSpace(display.DeviceName) ||
          string.IsNullOrWhiteSpace(display.MonitorId) ||
          display.PhysicalSize.Height <= 0 ||
          display.PhysicalSize.Width <= 0)
        throw new ArgumentException($"The display has missing/incorrect information! [{nameof(Display)} = {display}]");
    }

    private DisplaySetupData DisplayConfigurationToData(DisplayConfiguration config, string eyeTrackerSerialNumber)
    {
      // Returns null for a blank serial number or one with no stored offset. A display saved only
      // for another tracker is therefore treated as not stored.
      if (eyeTrackerSerialNumber.IsWhitespace() ||
          !config.EyeTrackerOffsets.ContainsKey(eyeTrackerSerialNumber)) return null;

      Offset offset = config.EyeTrackerOffsets[eyeTrackerSerialNumber];

      return new DisplaySetupData
      {
        Display = config.Display,
        EyeTrackerSerialNumber = eyeTrackerSerialNumber,
        Offset = offset
      };
    }
  }
}
