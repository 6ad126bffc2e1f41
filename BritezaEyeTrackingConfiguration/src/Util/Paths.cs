/*
 * Builds per-user configuration paths under the roaming ApplicationData folder from the names in
 * Constants, recomputing them on every access. For example, CalibrationConfigFilePath is
 * ApplicationData, then CompanyName, then "Eye Tracking", then "Calibration", then
 * "calibration.config".
 */
using System;
using System.IO;

namespace Briteza.EyeTracking.Configuration.Util
{
    public static class Paths
    {
        public static string TobiiPeltemexAppDataDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Constants.CompanyName);
        
        public static string ComponentAppDataDirectory => Path.Combine(TobiiPeltemexAppDataDirectory, Constants.ComponentName);

        public static string CalibrationDirectory => Path.Combine(ComponentAppDataDirectory, Constants.Calibration);

        public static string DisplaySetupDirectory => Path.Combine(ComponentAppDataDirectory, Constants.DisplaySetup);

        public static string CalibrationConfigFilePath => Path.Combine(CalibrationDirectory, Constants.CalibrationConfig);

        public static string DisplaySetupConfigFilePath => Path.Combine(DisplaySetupDirectory, Constants.DisplaySetupConfig);
    }
}
