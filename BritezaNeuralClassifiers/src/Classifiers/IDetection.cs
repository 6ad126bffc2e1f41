/*
 * Defines a detection result: a pixel rectangle, an overall confidence and per-class scores keyed
 * by class index. Detection sets these once, but it keeps a reference to the dictionary it is
 * given rather than a copy.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Briteza.Neural.Classifiers.Classifiers
{
    public class Detection : IDetection
    {
        public Detection(
            Rectangle area, 
            float confidence,
            IDictionary<int, float> probabilities)
        {
            Area = area;
            Confidence = confidence;
            Probabilities = probabilities;
        }

        public Rectangle Area { get; }
        public float Confidence { get; }
        public IDictionary<int, float> Probabilities { get; }
    }

    public interface IDetection
    {
        Rectangle Area { get; }
        float Confidence { get; }
        IDictionary<int, float> Probabilities { get; }
    }
}
