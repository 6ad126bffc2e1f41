/*
 * Holds a fixed bracket offset and an extension that replaces an offset's Y and Z with the bracket
 * values.
 */
using Briteza.EyeTracking.Configuration.DisplaySetup;

namespace Briteza.EyeTracking.Configuration.Util.Extensions
{
    public static class EyeTrackerOffsetExtensions
    {
        public static readonly Offset PcEye5BracketOffset = new Offset(0d, -14.25d, 2.65d);

        public static Offset ApplyPcEye5BracketOffset(this Offset offset)
        {
            // X is kept; for example (3, 1, 1) becomes (3, -14.25, 2.65).
            return new Offset(offset.X, PcEye5BracketOffset.Y, PcEye5BracketOffset.Z);
        }
    }
}
