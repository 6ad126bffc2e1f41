/*
 * Loads a network from a configuration and a weights file, runs detection on one image and prints
 * each detection's most probable class, confidence and box, followed by the timings. Exit code 2
 * means too few arguments, 1 a missing network file; the classifier logs to standard error.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using Briteza.Common.Logging;
using Briteza.Neural.Classifiers;
using Briteza.Neural.Classifiers.Utils.Extensions;

namespace Examples
{
    /// <summary>
    /// classify &lt;network.cfg&gt; &lt;network.weights&gt; &lt;image&gt; [minimum confidence]
    /// </summary>
    public static class ClassifyExample
    {
        public static int Run(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: classify <network.cfg> <network.weights> <image> [minimum confidence]");
                return 2;
            }

            using (var classifier = ClassifierFactory.Create(new TextWriterLog(Console.Error)))
            {
                try
                {
                    // Only a missing file is caught here; other load errors propagate out of Run.
                    classifier.LoadNetwork(args[0], args[1]);
                }
                catch (FileNotFoundException e)
                {
                    Console.Error.WriteLine(e.Message);
                    return 1;
                }

                if (args.Length > 3)
                {
                    // Parsed with the invariant culture, so 0.25 reads the same under any locale;
                    // text that is not a number throws.
                    classifier.MinimumConfidence = float.Parse(args[3], CultureInfo.InvariantCulture);
                }

                // The network takes three channels, so the image is drawn onto a 24 bits per pixel bitmap.
                using (var file = new Bitmap(args[2]))
                using (var image = new Bitmap(file.Width, file.Height, PixelFormat.Format24bppRgb))
                {
                    using (var graphics = Graphics.FromImage(image))
                    {
                        graphics.DrawImage(file, 0, 0, file.Width, file.Height);
                    }

                    foreach (var detection in classifier.Detect(image))
                    {
                        // Each line pairs the most probable class and that class's probability
                        // with the detection's own confidence, each shown to at most three
                        // decimals.
                        var (objClass, probability) = detection.MostProbable();
                        Console.WriteLine($"class {objClass} (p {probability:0.###}), confidence {detection.Confidence:0.###}, " +
                                          $"box x {detection.Area.X} y {detection.Area.Y} width {detection.Area.Width} height {detection.Area.Height}");
                    }
                }

                Console.WriteLine($"runtime {classifier.LastDetectionMeasurements.Runtime} ms, " +
                                  $"interpretation {classifier.LastDetectionMeasurements.Interpretation} ms");
            }

            return 0;
        }
    }
}
