/*
 * Runs a Darknet network through OpenCvSharp's DNN module and turns its output rows into Detection
 * objects. LoadNetwork must run first: it reads the network into _network and makes one warm-up
 * call to Detect. Detect sends the bitmap through RunNetwork, which returns one Mat per
 * unconnected output layer. It then sends those Mats through InterpretResult, which extracts rows,
 * applies the optional class filter and, when enabled, non-maximum suppression. Both stages
 * overwrite their timings in the shared LastDetectionMeasurements.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using OpenCvSharp;
using OpenCvSharp.Dnn;
using OpenCvSharp.Extensions;
using Briteza.Common.Utils;
using Briteza.Common.Logging;
using Briteza.Neural.Classifiers.Classifiers.Filters;
using Rect = OpenCvSharp.Rect;
using Size = OpenCvSharp.Size;

namespace Briteza.Neural.Classifiers.Classifiers.OpenCV
{
    public partial class OpenCVSharpDarknetClassifier : DisposableBase, IClassifier
    {
        private readonly ILog _logger;

        /// <summary>
        /// Null until LoadNetwork reads the files, and Detect relies on it being set.
        /// </summary>
        private Net _network;

        /// <summary>
        /// Rows whose objectness value in column 4 is below this are dropped, while a value exactly
        /// equal to it is kept.
        /// </summary>
        public float MinimumConfidence { get; set; } = 0.3f;
        public ClassifierMeasurements LastDetectionMeasurements { get; } = new ClassifierMeasurements();
        /// <summary>
        /// Enabled with a threshold of 0.3 by default.
        /// </summary>
        public NonMaximumSuppressionConfiguration NonMaximumSuppressionConfiguration { get; } =
            new NonMaximumSuppressionConfiguration(true, 0.3f);

        public OpenCVSharpDarknetClassifier(ILog logger)
        {
            _logger = logger;
        }

        public void LoadNetwork(string configurationFilePath, string weightsFilePath)
        {
            if (string.IsNullOrWhiteSpace(configurationFilePath)) throw new ArgumentNullException(nameof(configurationFilePath));
            if (string.IsNullOrWhiteSpace(weightsFilePath)) throw new ArgumentNullException(nameof(weightsFilePath));

            if (!System.IO.File.Exists(configurationFilePath))
                throw new System.IO.FileNotFoundException("Could not find configuration file at: " + configurationFilePath);
            if (!System.IO.File.Exists(weightsFilePath))
                throw new System.IO.FileNotFoundException("Could not find weights file at: " + weightsFilePath);

            _logger?.Info($"Loading network: [configuration = {configurationFilePath}, weights = {weightsFilePath}]");

            _network = CvDnn.ReadNetFromDarknet(configurationFilePath, weightsFilePath);

            // load the network once to avoid delays
            try
            {
                // A 1x1 black bitmap gives the network one full pass at little cost. A failure
                // here is only logged, so the network stays loaded.
                using var image = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                using (var graphics = Graphics.FromImage(image))
                {
                    graphics.Clear(Color.Black);
                    graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                    graphics.DrawImage(image, 0, 0);
                }

                Detect(image);
            }
            catch (Exception e)
            {
                _logger?.ErrorCallerData(GetType().Name, $"Failed to pre-load the network!\n{e}");
            }
        }

        /// <summary>
        /// Passing null as the params array makes filter null, which ExtractDetections treats as
        /// keeping every class.
        /// </summary>
        public IEnumerable<IDetection> Detect(Bitmap image) => Detect(image, null);
        public IEnumerable<IDetection> Detect(Bitmap image, params (int objClass, double requiredConfidence)[] filter)
        {
            if (image == null) throw new ArgumentNullException(nameof(image));

            var network_results = RunNetwork(image);
            var results = InterpretResult(image, network_results, filter);
            // The output Mats are read only by the interpretation, which copies what it keeps.
            foreach (var network_result in network_results)
                network_result.Dispose();

            // When there are no output Mats, InterpretResult returns null, so callers get an empty
            // list instead.
            return results ?? new List<IDetection>();
        }

        protected override void Dispose(bool disposeManaged)
        {
            base.Dispose(disposeManaged);

            if(disposeManaged)
                _network?.Dispose();
        }

        private IEnumerable<IDetection> InterpretResult(
            Bitmap image, 
            Mat[] results, 
            params (int objClass, double requiredConfidence)[] filter)
        {
            var sw = new Stopwatch();
            sw.Start();

            IEnumerable<IDetection> detections = null;
            if (results != null && results.Any())
            {
                detections = ExtractDetections(image, results, filter);

                if (NonMaximumSuppressionConfiguration.IsEnabled)
                    detections = RunNonMaximumSuppressionFilter(detections);
            }

            sw.Stop();
            // This figure covers extraction and suppression only, because inference time is
            // recorded separately in Runtime.
            LastDetectionMeasurements.Interpretation = sw.ElapsedMilliseconds;
            return detections;
        }

        /// <summary>
        /// Each row of every output Mat is read as centre x, centre y, width and height relative to
        /// the image, then objectness at column 4, then one score per class from column 5 on. The
        /// class id is the column index minus 5.
        /// </summary>
        private IEnumerable<IDetection> ExtractDetections(
            Image image, 
            IEnumerable<Mat> detections, 
            params (int objClass, double requiredConfidence)[] filter)
        {
            var results = new List<IDetection>();

            foreach (var result in detections)
            {
                // each row is a candidate detection (box)
                for (var row = 0; row < result.Rows; ++row)
                {
                    // the first 4 are coordinates
                    // first 5 are what we're interested in, skip if the confidence isn't good enough
                    var confidence = result.At<float>(row, 4);
                    if (confidence < MinimumConfidence) continue;

                    using var resultRow = result.Row(row);
                    using var objClasses = resultRow.ColRange(5, result.Cols);

                    var classProbabilities = new Dictionary<int, float>();

                    // first detect which class this 
                    for (var i = 0; i < objClasses.Cols; i++)
                    {
                        using var classColumn = objClasses.Col(i);
                        classProbabilities.Add(i, classColumn.At<float>(0));
                    }

                    // A row passes when any filter entry names a known class whose score reaches
                    // its required confidence. Entries for unknown class ids are ignored, and an
                    // empty non-null filter keeps nothing.
                    if (filter == null || filter.Where(f => classProbabilities.ContainsKey(f.objClass)).Any(f => classProbabilities[f.objClass] >= f.requiredConfidence))
                    {
                        // Example: on a 640x480 image, a row of 0.5, 0.5, 0.25, 0.5 gives centre
                        // 320,240 and size 160x240, so after the shift below the rectangle is
                        // 240,120,160,240.
                        var bb_centerX = result.At<float>(row, 0) * image.Width;
                        var bb_centerY = result.At<float>(row, 1) * image.Height;
                        var bb_width = result.At<float>(row, 2) * image.Width;
                        var bb_height = result.At<float>(row, 3) * image.Height;

                        // the x and y are coordinates to the center of the bounding area -
                        // we need them to actually be the left and top offset
                        bb_centerX -= bb_width / 2.0f;
                        bb_centerY -= bb_height / 2.0f;
                        
                        // The int casts truncate toward zero, and the full per-class dictionary is
                        // kept with the detection.
                        results.Add(new Detection(
                            new Rectangle((int) bb_centerX, (int) bb_centerY, (int) bb_width, (int) bb_height),
                            confidence,
                            classProbabilities));
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Returns one Mat per unconnected output layer, filled by Forward; Detect disposes them
        /// once they have been read.
        /// </summary>
        private Mat[] RunNetwork(Bitmap image)
        {
            var sw = new Stopwatch();
            sw.Start();

            using var imageMat = image.ToMat();
            // Pixel values are scaled by 1/255 into 0..1 and resized to 416x416 without cropping.
            // No mean is subtracted, and the red and blue channels are swapped.
            using var blob = CvDnn.BlobFromImage(imageMat, 1 / 255.0, new Size(416, 416), new Scalar(), true, false);
            _network.SetInput(blob);
            _network.SetPreferableBackend(Backend.DEFAULT);
            _network.SetPreferableTarget(Target.CPU);

            var output_names = _network.GetUnconnectedOutLayersNames();

            var results =
                output_names.Select(_ => new Mat()).ToArray();

            _network.Forward(results, output_names);

            sw.Stop();

            LastDetectionMeasurements.Runtime = sw.ElapsedMilliseconds;
            return results;
        }
    }
}
