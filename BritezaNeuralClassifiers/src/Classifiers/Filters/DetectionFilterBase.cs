/*
 * Base for detection filter settings; it stores the enabled flag given at construction, and
 * callers can change it afterwards.
 */
namespace Briteza.Neural.Classifiers.Classifiers.Filters
{
    public abstract class DetectionFilterBase : IDetectionFilter
    {
        protected DetectionFilterBase(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }

        public bool IsEnabled { get; set; }
    }
}
