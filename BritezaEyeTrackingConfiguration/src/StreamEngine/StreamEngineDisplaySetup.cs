/*
 * Keeps the eye tracker's display configuration in step with the screen it is mounted on, and
 * stores and restores that configuration per display and tracker serial number. The device name
 * comes from the screen provider, and each time it changes the setter reloads the stored display
 * for that name under a lock and raises DisplayChanged. Apply looks up the named display and
 * pushes its size and the tracker offset through the Stream Engine interop calls, and only then
 * saves it. ApplyFromStorage replays a saved entry without saving it again. The native tracker
 * handle and device information are cached and refreshed on connection events, and Dispose removes
 * both event subscriptions.
 */
using System;
using System.Linq;
using System.Windows;
using Briteza.Common.Devices.Screen;
using Briteza.Common.Extensions;
using Briteza.Common.Logging;
using Briteza.Common.Models.Displays;
using Briteza.Common.Utils;
using Briteza.EyeTracking.Configuration.DisplaySetup;
using Briteza.EyeTracking.Configuration.Storage;
using Briteza.EyeTracking.Core.EyeTracker;
using Briteza.EyeTracking.Core.EyeTracker.DeviceInformation;
using Briteza.EyeTracking.Core.EyeTracker.StreamEngine;
using Briteza.EyeTracking.Core.Utils.Exceptions.Storage;
using Briteza.EyeTracking.Core.Utils.Extensions;
using Tobii.StreamEngine;
using Tobii.StreamEngine.Net;

namespace Briteza.EyeTracking.Configuration.StreamEngine
{
  /// <summary>
  /// An internal implementation detail of <see cref="IDisplaySetup"/>.
  /// Configures and interacts with display setup data through the stream engine.
  /// </summary>
  internal class StreamEngineDisplaySetup : DisposableBase, IDisplaySetup
  {
    private const string ClassId = nameof(StreamEngineDisplaySetup);

    private readonly ILog _log;

    public event EventHandler<DisplayChangedEventArgs> DisplayChanged;

    private readonly IStreamEngineEyeTracker _eyeTracker;
    private readonly IScreenProvider _screenProvider;
    private readonly IDisplaySetupStorage _storage;

    private readonly object _eyeTrackedDisplayLock = new object();
    /// <summary>
    /// The display last known to be on the tracker. It is loaded from storage when the device name
    /// changes and replaced after a successful native apply, and both writes hold
    /// _eyeTrackedDisplayLock.
    /// </summary>
    private Display _eyeTrackedDisplay;

    /// <summary>
    /// Cached from _eyeTracker and refreshed by OnEyeTrackerConnectionChanged. Every native call in
    /// the apply path goes through its Context.
    /// </summary>
    private Tobii.StreamEngine.Net.IEyeTracker _nativeEyeTracker;
    private ITobiiEyeTrackerDeviceInformation _deviceInformation;

    private string _deviceName;

    internal StreamEngineDisplaySetup(ILog log, 
                                      IStreamEngineEyeTracker streamEngineEyeTracker, 
                                      IScreenProvider eyeTrackedScreenProvider, 
                                      IDisplaySetupStorage storage)
    {
      _log = log;
      _log.TraceCallerData(ClassId);

      // Only the tracker is null-checked. The screen provider must not be null either, because it
      // is dereferenced a few lines below.
      _eyeTracker = streamEngineEyeTracker ?? throw new ArgumentNullException(nameof(streamEngineEyeTracker));
      _screenProvider = eyeTrackedScreenProvider;
      _storage = storage;

      // This assignment goes through the private setter, so the stored display for the current
      // screen is loaded here.
      DeviceName = _screenProvider.Screen.DeviceName;

      _nativeEyeTracker = _eyeTracker.NativeEyeTracker;
      _deviceInformation = _eyeTracker.DeviceInformation.AsTobiiEyeTrackerDeviceInformation();

      // Dispose removes these subscriptions. Until then, connection and screen changes keep the
      // cached handles and DeviceName current.
      _eyeTracker.ConnectionChanged += OnEyeTrackerConnectionChanged;
      _screenProvider.ScreenChanged += OnScreenProviderScreenChanged;
    }

    public string DeviceName
    {
      get => _deviceName;
      private set
      {
        // The comparison is ordinal. Setting the same name again skips both the reload and the
        // event, while a change in letter case counts as a new name.
        if (_deviceName != value)
        {
          lock (_eyeTrackedDisplayLock)
          {
            _deviceName = value;
            _eyeTrackedDisplay = Load(_deviceName);
          }

          // Raised after the lock is released, with _eyeTrackedDisplay. That value is null when
          // storage has no entry for the new name, or no offset for the current serial number.
          DisplayChanged?.Invoke(this, new DisplayChangedEventArgs(_eyeTrackedDisplay));
        }
      }
    }

    /// <summary>
    /// Null whenever _deviceInformation is null. Lookups then run without a serial number, and
    /// ApplyFromStorage returns early.
    /// </summary>
    private string EyeTrackerSerialNumber => _deviceInformation?.SerialNumber;

    #region Interface

    public DisplaySetupData GetStored(string deviceName = null, string eyeTrackerSerialNumber = null)
    {
      _log.InfoCallerData(ClassId, $"{nameof(DeviceName)}='{deviceName}', {nameof(EyeTrackerSerialNumber)}='{eyeTrackerSerialNumber}'");

      // Blank arguments fall back to the current screen and the connected tracker, so calling
      // GetStored() with no arguments reads the entry for the active setup.
      if (deviceName.IsWhitespace())
        deviceName = DeviceName;

      if (eyeTrackerSerialNumber.IsWhitespace())
        eyeTrackerSerialNumber = EyeTrackerSerialNumber;

      // Returns null when storage has no entry for the display, or no offset stored for that
      // serial number.
      return _storage.Load(deviceName, eyeTrackerSerialNumber);
    }

    public void Apply(string deviceName, Size size, string eyeTrackerSerialNumber = null, Offset eyeTrackerOffset = new Offset())
    {
      _log.InfoCallerData(ClassId, $"{nameof(DeviceName)}='{deviceName}', {nameof(Size)}='{size}', {nameof(EyeTrackerSerialNumber)}='{eyeTrackerSerialNumber}', {nameof(Offset)}='{eyeTrackerOffset}'");

      // Only the serial number falls back to the current value. deviceName must name an existing
      // display, or the method throws.
      if (eyeTrackerSerialNumber.IsWhitespace())
        eyeTrackerSerialNumber = EyeTrackerSerialNumber;

      // Resolves the live display by name. Its PhysicalSize is then overwritten with the caller's
      // size, and that size is what gets sent to the tracker and saved.
      var display = DisplayUtils.GetDisplay(deviceName);
      if (display == null)
      {
        _log.ErrorCallerData(ClassId, $"Display '{deviceName}' doesn't exists!");
        throw new EyeTrackingException($"Display '{deviceName}' doesn't exists!");
      }

      display.PhysicalSize = size;

      var data = new DisplaySetupData
      {
        Display = display,
        EyeTrackerSerialNumber = eyeTrackerSerialNumber,
        Offset = eyeTrackerOffset
      };

      try
      {
        // The order matters. The tracker is configured first, so a setup the tracker rejects is
        // never written to storage. A failed save, however, leaves the tracker already changed.
        Apply(data);
        Save(data);
      }
      catch (Exception ex)
      {
        _log.ErrorCallerData(ClassId, $"Exception occured during appling display setup. Message='{ex.Message}'.", ex);
        // A bare throw keeps the original exception type and stack trace after logging.
        throw;
      }
    }

    public void ApplyFromStorage()
    {
      _log.InfoCallerData(ClassId, $"{nameof(DeviceName)}='{DeviceName}', {nameof(EyeTrackerSerialNumber)}='{_deviceInformation?.SerialNumber}'");

      // Does nothing unless a screen name, device information and a serial number are all present.
      if (DeviceName.IsWhitespace() || _deviceInformation == null || EyeTrackerSerialNumber.IsWhitespace())
        return;

      try
      {
        var settings = Load(DeviceName, EyeTrackerSerialNumber);

        if (settings == null)
        {
          _log.DebugCallerData(ClassId, $"There is no saved display configuration for given arguments. {nameof(DeviceName)}='{DeviceName}', {nameof(EyeTrackerSerialNumber)}='{EyeTrackerSerialNumber}'");
          return;
        }

        // Applies the stored display and offset to the tracker without saving, since they were
        // just read from storage.
        Apply(settings);
      }
      catch (Exception ex)
      {
        _log.ErrorCallerData(ClassId, $"Exception occured during uploading display setup. Message='{ex.Message}'.", ex);
        throw;
      }
    }

    protected override void Dispose(bool disposeManaged)
    {
      _log.DebugCallerData(ClassId);

      base.Dispose(disposeManaged);

      // Removing both handlers stops later screen changes from reloading the display or raising
      // DisplayChanged after disposal.
      if (_eyeTracker != null)
        _eyeTracker.ConnectionChanged -= OnEyeTrackerConnectionChanged;

      if (_screenProvider != null)
        _screenProvider.ScreenChanged -= OnScreenProviderScreenChanged;
    }

    #endregion

    /// <summary>
    /// Returns only the Display part of the stored entry for the current serial number. It is null
    /// when the entry, or the offset for that serial, is missing.
    /// </summary>
    private Display Load(string deviceName)
    {
      _log.DebugCallerData(ClassId, $"{nameof(DeviceName)}='{DeviceName}', {nameof(EyeTrackerSerialNumber)}='{EyeTrackerSerialNumber}'");

      return _storage.Load(deviceName, EyeTrackerSerialNumber)?.Display;
    }

    private DisplaySetupData Load(string deviceName, string eyeTrackerSerialNumber)
    {
      _log.DebugCallerData(ClassId, $"{nameof(DeviceName)}='{DeviceName}', {nameof(EyeTrackerSerialNumber)}='{eyeTrackerSerialNumber}'");

      return _storage.Load(deviceName, eyeTrackerSerialNumber);
    }

    private void Save(DisplaySetupData data)
    {
      _log.DebugCallerData(ClassId, $"{nameof(DisplaySetupData)}='{data}'");

      _storage.Save(data);
    }

    private DisplaySetupData Read()
    {
      _log.DebugCallerData(ClassId);

      var display = ExtractDisplayFromEyeTracker();

      return new DisplaySetupData
      {
        Display = display
      };
    }

    /// <summary>
    /// Only the display and the offset reach the tracker. The serial number in data is not used
    /// here.
    /// </summary>
    private void Apply(DisplaySetupData data)
    {
      _log.DebugCallerData(ClassId, $"{nameof(DisplaySetupData)}='{data}'");

      ApplyDisplayConfiguration(data.Display, data.Offset);
    }

    /// <summary>
    /// Reads the tracker's mounting geometry and overwrites only its external offset. It then
    /// computes a display area from the display's physical width and height and that mounting,
    /// writes the area and then the display ID to the tracker, and finally caches the display. Any
    /// failed step throws, and steps already done on the tracker stay done.
    /// </summary>
    private void ApplyDisplayConfiguration(Display display, Offset eyeTrackerOffset = new Offset())
    {
      _log.DebugCallerData(ClassId, $"{nameof(Display)}='{display}', {nameof(Offset)}='{eyeTrackerOffset}'");

      // The native handle is the real connection test; the _eyeTracker check below can never fail
      // because the constructor rejects null. It is read once, so a disconnect on another thread
      // during the apply cannot swap it for null.
      var nativeEyeTracker = _nativeEyeTracker;
      if (nativeEyeTracker == null)
      {
        _log.InfoCallerData(ClassId, "Can't apply display configuration because there's no connected eye tracker!");
        throw new EyeTrackingException(tobii_error_t.TOBII_ERROR_NOT_AVAILABLE);
      }

      if (_eyeTracker == null)
      {
        _log.WarnCallerData(ClassId, "No eye tracker connection detected.");
        throw new EyeTrackingException(tobii_error_t.TOBII_ERROR_NOT_AVAILABLE);
      }

      if (display == null)
      {
        _log.ErrorCallerData(ClassId, "Provided display information was null!");
        throw new ArgumentNullException(nameof(display));
      }

      // Starting from the tracker's own mounting keeps its other geometry fields and changes only
      // the external offset.
      var result = Interop.tobii_get_geometry_mounting(nativeEyeTracker.Context, out var mounting);
      if (result != tobii_error_t.TOBII_ERROR_NO_ERROR)
      {
        _log.ErrorCallerData(ClassId, $"Error getting geometry mounting information from the stream engine - {result}.");
        throw new EyeTrackingException(result);
      }

      try
      {
        // The offset is narrowed from double to float for the native struct, whose field name
        // marks it as millimetres.
        mounting.external_offset_mm_xyz.x = (float)eyeTrackerOffset.X;
        mounting.external_offset_mm_xyz.y = (float)eyeTrackerOffset.Y;
        mounting.external_offset_mm_xyz.z = (float)eyeTrackerOffset.Z;
      }
      catch (Exception ex)
      {
        _log.ErrorCallerData(ClassId, "Error occured during changing geometry!", ex);
        throw;
      }

      // The area calculation uses the library-wide API context from the factory rather than the
      // device context. A zero pointer is rejected as an internal error.
      var apiContext = EyeTrackerFactory.ApiContext;

      if (apiContext == IntPtr.Zero)
        throw new EyeTrackingException(tobii_error_t.TOBII_ERROR_INTERNAL);

      result = Interop.tobii_calculate_display_area_basic(apiContext,
                                                          (float)display.PhysicalSize.Width,
                                                          (float)display.PhysicalSize.Height,
                                                          0,
                                                          ref mounting,
                                                          out var area);
      if (result != tobii_error_t.TOBII_ERROR_NO_ERROR)
      {
        _log.ErrorCallerData(ClassId, $"Error calculating the display area against the stream engine - {result}.");
        throw new EyeTrackingException(result);
      }

      // From this call on, the tracker is changed. If the display ID step below fails, the new
      // area stays set.
      result = Interop.tobii_set_display_area(nativeEyeTracker.Context, ref area);
      if (result != tobii_error_t.TOBII_ERROR_NO_ERROR)
      {
        _log.ErrorCallerData(ClassId, $"Error setting the display area against the stream engine - {result}.");
        throw new EyeTrackingException(result);
      }

      // An empty or whitespace ID is rejected with InvalidOperationException rather than
      // EyeTrackingException.
      var hardwareId = DisplayUtils.GenerateTobiiFormattedDisplayId(display);
      if (string.IsNullOrWhiteSpace(hardwareId))
      {
        var message = $"Failed to generate a proper display ID! [{nameof(Display)} = {display}]";
        _log.ErrorCallerData(ClassId, message);
        throw new InvalidOperationException(message);
      }

      result = Interop.tobii_set_display_id(nativeEyeTracker.Context, hardwareId);
      if (result != tobii_error_t.TOBII_ERROR_NO_ERROR)
      {
        _log.ErrorCallerData(ClassId, $"Error setting the display hardware id against the stream engine - {result}.");
        throw new EyeTrackingException(result);
      }

      // The cache is updated only after every native call succeeded, so a failed apply keeps the
      // previous display.
      lock (_eyeTrackedDisplayLock)
        _eyeTrackedDisplay = display;
    }

    private Display ExtractDisplayFromEyeTracker()
    {
      _log.TraceCallerData(ClassId);

      Display result = null;

      try
      {
        _log.DebugCallerData(ClassId, $"Attempting to extract display from eye tracker.");

        var error = Interop.tobii_get_display_id(_nativeEyeTracker.Context, out var displayId);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
          var monitorId = displayId?.Split('#').FirstOrDefault();
          result = DisplayUtils.EnumerateDisplays()?.FirstOrDefault(display => string.Equals(display?.MonitorId, monitorId, StringComparison.Ordinal));
          if (result != null && result.PhysicalSize.Equals(default(Size)))
          {
            var width = 0d;
            var height = 0d;

            error = Interop.tobii_get_display_area(_nativeEyeTracker.Context, out var area);
            if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
            {
              width = area.top_right_mm_xyz.x - area.top_left_mm_xyz.x;
              height = area.top_left_mm_xyz.y - area.bottom_left_mm_xyz.y;
            }
            else
            {
              _log.DebugCallerData(ClassId, $"Could not get display area, eye tracker might not have display configuration. Error = {error}");
            }

            result.PhysicalSize = new Size(width, height);
          }
        }
        else
        {
          _log.DebugCallerData(ClassId, $"Could not get display hardware id, eye tracker might not have display configuration. Error = {error}");
        }
      }
      catch (Exception ex)
      {
        _log.WarnCallerData(ClassId, "Failed to extract eye tracked display from eye tracker!", ex);
      }

      return result;
    }

    private void OnEyeTrackerConnectionChanged(object sender, ConnectionChangedEventArgs e)
    {
      _log.DebugCallerData(ClassId, $"{nameof(e.Connected)}='{e.Connected}' {nameof(e.DeviceInformation)}='{e.DeviceInformation}'");

      // Both handles are refreshed on connect and disconnect; on disconnect the native tracker is
      // expected to be null, which the apply's connection check relies on.
      _nativeEyeTracker = _eyeTracker.NativeEyeTracker;
      _deviceInformation = _eyeTracker.DeviceInformation.AsTobiiEyeTrackerDeviceInformation();
    }

    /// <summary>
    /// A screen change goes through the DeviceName setter. That setter reloads the stored display
    /// and raises DisplayChanged only when the name actually differs.
    /// </summary>
    private void OnScreenProviderScreenChanged(object sender, ScreenChangedEventArgs e) =>
      DeviceName = e.Screen.DeviceName;
  }
}
