/*
 * Fixed folder and file names that Paths joins into the per-user configuration locations.
 */
namespace Briteza.EyeTracking.Configuration.Util
{
    public static class Constants
    {
        public static string CompanyName => "Example Assistive";
        public static string ComponentName => "Eye Tracking";

        public static string Calibration => "Calibration";
        public static string DisplaySetup => "Display Setup";

        public static string CalibrationConfig => "calibration.config";
        public static string DisplaySetupConfig => "displaysetup.config";
    }
}
