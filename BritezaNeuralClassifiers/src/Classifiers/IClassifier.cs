using System;
using System.Collections.Generic;
using System.Drawing;
using Briteza.Neural.Classifiers.Classifiers.Filters;

namespace Briteza.Neural.Classifiers.Classifiers
{
    public interface IClassifier : IDisposable
    {
        /// <summary>
        /// Gets or sets the minimum allowable confidence in an object before we consider it detected
        /// </summary>
        float MinimumConfidence { get; set; }

        /// <summary>
        /// Shared instance that is updated in place by each detection run.
        /// </summary>
        ClassifierMeasurements LastDetectionMeasurements { get; }
        NonMaximumSuppressionConfiguration NonMaximumSuppressionConfiguration { get; }

        /// <summary>
        /// Throws if either path is blank or missing; the file checks run before any network is
        /// read.
        /// </summary>
        void LoadNetwork(string configurationFilePath, string weightsFilePath);

        IEnumerable<IDetection> Detect(Bitmap image);

        /// <summary>
        /// Each filter entry pairs a class index with the minimum probability that class needs.
        /// </summary>
        IEnumerable<IDetection> Detect(
            Bitmap image, 
            params (int objClass, double requiredConfidence)[] filter);
    }
}
