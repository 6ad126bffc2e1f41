// Stand-in for the Tobii Stream Engine device SDK, which can't be had here. It keeps each device's
// mounting, display area and display id in memory, by device context, and calculates display areas
// from the display's size and the mounting's offset.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Tobii.StreamEngine
{
    public enum tobii_error_t
    {
        TOBII_ERROR_NO_ERROR,
        TOBII_ERROR_INTERNAL,
        TOBII_ERROR_NOT_AVAILABLE,
        TOBII_ERROR_INVALID_PARAMETER,
        TOBII_ERROR_CONNECTION_FAILED,
        TOBII_ERROR_CONNECTION_FAILED_DRIVER,
    }

    public struct tobii_vector3_t
    {
        public float x;
        public float y;
        public float z;
    }

    /// <summary>
    /// How the tracker is mounted: its offset from the display's bottom centre, in mm.
    /// </summary>
    public struct tobii_geometry_mounting_t
    {
        public tobii_vector3_t external_offset_mm_xyz;
    }

    /// <summary>
    /// Three corners of the display, in mm from the tracker; x to the right, y up, z towards the user.
    /// </summary>
    public struct tobii_display_area_t
    {
        public tobii_vector3_t top_left_mm_xyz;
        public tobii_vector3_t top_right_mm_xyz;
        public tobii_vector3_t bottom_left_mm_xyz;
    }

    public static class Interop
    {
        private class Device
        {
            public tobii_geometry_mounting_t Mounting;
            public tobii_display_area_t? DisplayArea;
            public string DisplayId;
        }

        private static readonly Dictionary<IntPtr, Device> Devices = new Dictionary<IntPtr, Device>();
        private static readonly HashSet<IntPtr> Apis = new HashSet<IntPtr>();
        private static long _lastHandle;

        public static tobii_error_t tobii_api_create(out IntPtr api)
        {
            api = new IntPtr(Interlocked.Increment(ref _lastHandle));
            lock (Apis) Apis.Add(api);
            return tobii_error_t.TOBII_ERROR_NO_ERROR;
        }

        public static tobii_error_t tobii_device_create(IntPtr api, string url, out IntPtr device)
        {
            device = IntPtr.Zero;
            if (!IsApi(api) || string.IsNullOrEmpty(url)) return tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;

            device = new IntPtr(Interlocked.Increment(ref _lastHandle));
            lock (Devices) Devices.Add(device, new Device());
            return tobii_error_t.TOBII_ERROR_NO_ERROR;
        }

        public static tobii_error_t tobii_get_geometry_mounting(IntPtr device, out tobii_geometry_mounting_t mounting)
        {
            var value = default(tobii_geometry_mounting_t);
            var result = With(device, d => value = d.Mounting);
            mounting = value;
            return result;
        }

        /// <summary>
        /// The display stands above the tracker, centred on it, with its bottom edge at the mounting's offset and
        /// shifted right by offsetXMm.
        /// </summary>
        public static tobii_error_t tobii_calculate_display_area_basic(IntPtr api, float widthMm, float heightMm, float offsetXMm,
            ref tobii_geometry_mounting_t mounting, out tobii_display_area_t area)
        {
            area = default;
            if (!IsApi(api)) return tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;

            var offset = mounting.external_offset_mm_xyz;
            var left = offset.x + offsetXMm - widthMm / 2;
            var bottom = offset.y;
            area.bottom_left_mm_xyz = new tobii_vector3_t { x = left, y = bottom, z = offset.z };
            area.top_left_mm_xyz = new tobii_vector3_t { x = left, y = bottom + heightMm, z = offset.z };
            area.top_right_mm_xyz = new tobii_vector3_t { x = left + widthMm, y = bottom + heightMm, z = offset.z };
            return tobii_error_t.TOBII_ERROR_NO_ERROR;
        }

        public static tobii_error_t tobii_set_display_area(IntPtr device, ref tobii_display_area_t area)
        {
            var value = area;
            return With(device, d => d.DisplayArea = value);
        }

        public static tobii_error_t tobii_get_display_area(IntPtr device, out tobii_display_area_t area)
        {
            tobii_display_area_t? value = null;
            var result = With(device, d => value = d.DisplayArea);
            area = value ?? default;
            return result != tobii_error_t.TOBII_ERROR_NO_ERROR || value.HasValue ? result : tobii_error_t.TOBII_ERROR_NOT_AVAILABLE;
        }

        public static tobii_error_t tobii_set_display_id(IntPtr device, string displayId)
        {
            if (string.IsNullOrEmpty(displayId)) return tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
            return With(device, d => d.DisplayId = displayId);
        }

        public static tobii_error_t tobii_get_display_id(IntPtr device, out string displayId)
        {
            string value = null;
            var result = With(device, d => value = d.DisplayId);
            displayId = value;
            return result != tobii_error_t.TOBII_ERROR_NO_ERROR || value != null ? result : tobii_error_t.TOBII_ERROR_NOT_AVAILABLE;
        }

        private static bool IsApi(IntPtr api)
        {
            lock (Apis) return Apis.Contains(api);
        }

        private static tobii_error_t With(IntPtr device, Action<Device> action)
        {
            lock (Devices)
            {
                if (!Devices.TryGetValue(device, out var d)) return tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
                action(d);
                return tobii_error_t.TOBII_ERROR_NO_ERROR;
            }
        }
    }
}
