/*
 * Contract for a detection filter setting that can be switched on or off.
 */
namespace Briteza.Neural.Classifiers.Classifiers.Filters
{
    public interface IDetectionFilter
    {
        bool IsEnabled { get; set; }
    }
}
