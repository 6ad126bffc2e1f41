/*
 * Creates the classifier callers should use, always an OpenCvSharp Darknet classifier, and passes
 * the optional logger to it.
 */
using Briteza.Common.Logging;
using Briteza.Neural.Classifiers.Classifiers;
using Briteza.Neural.Classifiers.Classifiers.OpenCV;

namespace Briteza.Neural.Classifiers
{
    public static class ClassifierFactory
    {
        public static IClassifier Create(ILog logger = null)
        {
            return new OpenCVSharpDarknetClassifier(logger);
        }
    }
}
