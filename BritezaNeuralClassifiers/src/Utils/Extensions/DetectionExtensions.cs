/*
 * Picks the highest-scoring class of a detection. The scan starts from class 0 with score 0, and
 * only a strictly higher score replaces it. Ties therefore keep the earliest entry, and an empty
 * or all-zero dictionary yields (0, 0).
 */
using System;
using System.Collections.Generic;
using Briteza.Neural.Classifiers.Classifiers;

namespace Briteza.Neural.Classifiers.Utils.Extensions
{
    public static class DetectionExtensions
    {
        public static (int Key, float Value) MostProbable(this IDetection detection)
        {
            if (detection == null) throw new ArgumentNullException(nameof(detection));

            var mostProbable = default(KeyValuePair<int, float>);

            foreach (var probability in detection.Probabilities)
            {
                if (probability.Value > mostProbable.Value)
                    mostProbable = probability;
            }

            return (mostProbable.Key, mostProbable.Value);
        }
    }
}
