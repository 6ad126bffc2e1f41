// Stand-in for a Stream Engine eye tracker, a device that can't be had here. It runs over the stand-in
// Stream Engine SDK: its native device keeps the display setup, and its calibration data are bytes built
// from the points collected (each point's X and Y as doubles). While disconnected every call throws a
// TobiiApiException with a connection error.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Briteza.EyeTracking.Core.EyeTracker;
using Briteza.EyeTracking.Core.EyeTracker.DeviceInformation;
using Briteza.EyeTracking.Core.EyeTracker.StreamEngine;
using Tobii.StreamEngine;
using Tobii.StreamEngine.Net;

namespace StandIn.EyeTracking
{
    public class StandInEyeTracker : IStreamEngineEyeTracker
    {
        private readonly NativeDevice _device;
        private readonly List<Point> _points = new List<Point>();
        private bool _isCalibrating;
        private byte[] _calibrationData;
        private bool _isConnected;

        public StandInEyeTracker(string serialNumber, bool connected = true)
        {
            Uri = new Uri("tobii-prp://stand-in/" + serialNumber);
            var result = Interop.tobii_device_create(EyeTrackerFactory.ApiContext, Uri.ToString(), out var context);
            if (result != tobii_error_t.TOBII_ERROR_NO_ERROR) throw new TobiiApiException(result);

            _device = new NativeDevice(context);
            DeviceInformation = new TobiiEyeTrackerDeviceInformation(serialNumber);
            _isConnected = connected;
        }

        public event EventHandler<ConnectionChangedEventArgs> ConnectionChanged;

        public Uri Uri { get; }

        public IEyeTrackerDeviceInformation DeviceInformation { get; }

        public Tobii.StreamEngine.Net.IEyeTracker NativeEyeTracker => _isConnected ? _device : null;

        public void Connect() => SetConnected(true);

        public void Disconnect() => SetConnected(false);

        public void StartCalibration()
        {
            EnsureConnected();
            if (_isCalibrating) throw new TobiiApiException(tobii_error_t.TOBII_ERROR_INTERNAL);
            _points.Clear();
            _isCalibrating = true;
        }

        public void CollectCalibrationData(Point point)
        {
            EnsureCalibrating();
            _points.Add(point);
        }

        public void DiscardCalibrationData(Point point)
        {
            EnsureCalibrating();
            _points.RemoveAll(collected => collected == point);
        }

        public void ApplyCalibration()
        {
            EnsureCalibrating();
            _calibrationData = _points.SelectMany(point => BitConverter.GetBytes(point.X).Concat(BitConverter.GetBytes(point.Y))).ToArray();
        }

        public void StopCalibration()
        {
            EnsureCalibrating();
            _isCalibrating = false;
        }

        public byte[] GetCalibrationData()
        {
            EnsureConnected();
            return _calibrationData;
        }

        public void ApplyCalibration(byte[] calibrationData)
        {
            EnsureConnected();
            _calibrationData = calibrationData;
        }

        private void SetConnected(bool connected)
        {
            _isConnected = connected;
            ConnectionChanged?.Invoke(this, new ConnectionChangedEventArgs(connected, DeviceInformation));
        }

        private void EnsureConnected()
        {
            if (!_isConnected) throw new TobiiApiException(tobii_error_t.TOBII_ERROR_CONNECTION_FAILED);
        }

        private void EnsureCalibrating()
        {
            EnsureConnected();
            if (!_isCalibrating) throw new TobiiApiException(tobii_error_t.TOBII_ERROR_INTERNAL);
        }

        private class NativeDevice : Tobii.StreamEngine.Net.IEyeTracker
        {
            public NativeDevice(IntPtr context)
            {
                Context = context;
            }

            public IntPtr Context { get; }
        }
    }
}
