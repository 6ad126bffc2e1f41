/*
 * Holds the millisecond timings the classifier writes after each detection.
 */
namespace Briteza.Neural.Classifiers.Classifiers
{
    public class ClassifierMeasurements
    {
        public long Runtime { get; set; }
        public long Interpretation { get; set; }
    }
}
