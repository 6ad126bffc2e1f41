/*
 * Reduces a set of detections to those OpenCV's NMSBoxes keeps, which also drops any scoring below
 * MinimumConfidence. The input is copied into a list once, so the indices NMSBoxes returns, which
 * point into the boxes and scores passed in, map back to the same detections.
 */
using System.Collections.Generic;
using System.Linq;
using OpenCvSharp.Dnn;
using Rect = OpenCvSharp.Rect;

namespace Briteza.Neural.Classifiers.Classifiers.OpenCV
{
    public partial class OpenCVSharpDarknetClassifier
    {
        /// <summary>
        /// Of boxes that overlap more than <see cref="NonMaximumSuppressionConfiguration"/>'s threshold, keeps the
        /// most confident.
        /// </summary>
        private IEnumerable<IDetection> RunNonMaximumSuppressionFilter(IEnumerable<IDetection> detections)
        {
            var candidates = detections.ToList();

            CvDnn.NMSBoxes(
                candidates.Select(d => new Rect(d.Area.X, d.Area.Y, d.Area.Width, d.Area.Height)),
                candidates.Select(d => d.Confidence),
                MinimumConfidence,
                NonMaximumSuppressionConfiguration.Threshold,
                out var indices);

            return indices.Select(i => candidates[i]).ToList();
        }
    }
}
