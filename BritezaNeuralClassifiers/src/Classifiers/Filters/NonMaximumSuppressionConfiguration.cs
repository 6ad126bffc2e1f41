/*
 * Settings for non-maximum suppression: the enabled flag from the base class plus a threshold,
 * both set at construction and changeable later.
 */
namespace Briteza.Neural.Classifiers.Classifiers.Filters
{
    public class NonMaximumSuppressionConfiguration : DetectionFilterBase
    {
        public NonMaximumSuppressionConfiguration(bool isEnabled, float threshold) : base(isEnabled)
        {
            Threshold = threshold;
        }

        public float Threshold { get; set; }
    }
}
