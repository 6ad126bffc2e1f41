/*
 * Builds a one-layer Darknet network on disk whose outputs come only from the convolution's
 * biases, loads it through ClassifierFactory, and runs Detect on blank bitmaps, so every box,
 * confidence and probability can be worked out by hand from those biases. The tests cover pixel
 * geometry, the minimum-confidence cut, the class filter, non-maximum suppression and its
 * settings, the argument checks of LoadNetwork and how MostProbable settles ties.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Briteza.Neural.Classifiers;
using Briteza.Neural.Classifiers.Classifiers;
using Briteza.Neural.Classifiers.Utils.Extensions;
using Xunit;

namespace Briteza.Tests.NeuralClassifiers
{
    public class DarknetClassifierTests
    {
        /// <summary>
        /// Each anchor takes 5 + Classes = 7 filters: four box offsets, objectness and one score
        /// per class.
        /// </summary>
        private const int Classes = 2;

        /// <summary>
        /// One anchor of the tiny network: its size as a fraction of the image, and the logits of the one grid cell
        /// (centre offsets, size, objectness, class scores). With zero weights the logits are the layer's biases.
        /// </summary>
        private class Anchor
        {
            public float Size = 0.5f;
            /// <summary>
            /// X, Y and W default to 0 like H, which puts the centre at sigmoid(0) = 0.5 and leaves
            /// the size at the anchor's; objectness 3 gives confidence sigmoid(3) = 0.9526.
            /// </summary>
            public float X, Y, W, H = 0, Objectness = 3;
            /// <summary>
            /// Softmax of {2, 0} gives class 0 a share of e²/(e²+1) = 0.8808 and class 1 a share of
            /// 0.1192.
            /// </summary>
            public float[] ClassScores = { 2, 0 };
        }

        /// <summary>
        /// Writes a network of one 1×1 convolution whose stride covers the whole input, so the region layer has
        /// one cell and gives one row per anchor.
        /// </summary>
        private static IClassifier CreateClassifier(params Anchor[] anchors)
        {
            var folder = Path.Combine(Path.GetTempPath(), "darknet-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var cfg = Path.Combine(folder, "tiny.cfg");
            var weights = Path.Combine(folder, "tiny.weights");
            var filters = (5 + Classes) * anchors.Length;
            // The 32×32 three-channel input and a stride far above it leave a one-cell grid; each
            // anchor is written as an equal width and height pair.
            File.WriteAllText(cfg,
                "[net]\nwidth=32\nheight=32\nchannels=3\n\n" +
                $"[convolutional]\nfilters={filters}\nsize=1\nstride=416\npad=0\nactivation=linear\n\n" +
                $"[region]\nanchors={string.Join(",", anchors.Select(a => $"{a.Size},{a.Size}"))}\n" +
                $"classes={Classes}\ncoords=4\nnum={anchors.Length}\nsoftmax=1\n");
            using (var writer = new BinaryWriter(File.Create(weights)))
            {
                // Header of the weights file: major 0, minor 2, revision 0, then the seen-images
                // count, written as a long because with minor version 2 the Darknet format reads
                // that count as 64 bits.
                writer.Write(0); writer.Write(2); writer.Write(0); writer.Write(0L);
                // Biases come first, one per filter, in each anchor's slot order: x, y, w, h,
                // objectness, then the class scores.
                foreach (var a in anchors)
                    foreach (var bias in new[] { a.X, a.Y, a.W, a.H, a.Objectness }.Concat(a.ClassScores))
                        writer.Write(bias);
                // Then filters × 3 channels × 1 × 1 kernel weights, all zero, so the pixels add
                // nothing to the logits.
                for (var i = 0; i < filters * 3; i++) writer.Write(0f);
            }

            var classifier = ClassifierFactory.Create();
            classifier.LoadNetwork(cfg, weights);
            return classifier;
        }

        private static Bitmap Image(int width = 200, int height = 100) => new Bitmap(width, height, PixelFormat.Format24bppRgb);

        private static readonly float Half = (float)Math.Log(0.5);    // exp(Half) halves the anchor size
        private static readonly float ThreeQuarters = (float)Math.Log(3); // sigmoid(ThreeQuarters) = 0.75

        [Fact]
        public void DetectsBoxesInImagePixelsAroundTheirCentre()
        {
            using (var classifier = CreateClassifier(new Anchor { X = ThreeQuarters, W = Half }))
            {
                // One cell and one anchor give one row; the 50 × 50 box is centred at (150, 50) in
                // pixels, so its left edge is 150 − 25 = 125 and its top edge is 50 − 25 = 25.
                var detection = Assert.Single(classifier.Detect(Image()));

                // centre (0.75, 0.5), size (0.25, 0.5) of a 200 × 100 image
                Assert.Equal(new Rectangle(125, 25, 50, 50), detection.Area);
                Assert.Equal(0.9526, detection.Confidence, 3);
                Assert.Equal(2, detection.Probabilities.Count);
                Assert.Equal(0, detection.MostProbable().Key);
                // Class probability is confidence times softmax share: 0.9526 × 0.8808 = 0.8390.
                Assert.Equal(0.8390, detection.MostProbable().Value, 3);
            }
        }

        [Fact]
        public void RowsUnderTheMinimumConfidenceAreDroppedBeforeTheClassFilter()
        {
            using (var classifier = CreateClassifier(new Anchor { Objectness = -1 }))
            {
                // sigmoid(-1) = 0.27, under the default minimum of 0.3
                Assert.Empty(classifier.Detect(Image(), (0, 0.0)));

                // The filter (0, 0.0) accepts any probability of class 0, so the row only appears
                // once the minimum confidence falls below 0.27.
                classifier.MinimumConfidence = 0.2f;
                Assert.Single(classifier.Detect(Image(), (0, 0.0)));
            }
        }

        [Fact]
        public void TheClassFilterKeepsRowsWhereAListedClassMeetsItsConfidence()
        {
            // Both anchors have confidence 0.9526 and small boxes centred at sigmoid(−3) ≈ 0.047
            // and sigmoid(3) ≈ 0.953 of the width, so they do not overlap; each one's favoured
            // class scores 0.8390 and its other class 0.1136.
            var favoursClass0 = new Anchor { Size = 0.2f, X = -3 };
            var favoursClass1 = new Anchor { Size = 0.2f, X = 3, ClassScores = new float[] { 0, 2 } };
            using (var classifier = CreateClassifier(favoursClass0, favoursClass1))
            {
                Assert.Equal(2, classifier.Detect(Image()).Count());
                Assert.Equal(1, Assert.Single(classifier.Detect(Image(), (1, 0.5))).MostProbable().Key);
                // A row passes when any listed class meets its own threshold.
                Assert.Equal(2, classifier.Detect(Image(), (1, 0.5), (0, 0.5)).Count());
                Assert.Empty(classifier.Detect(Image(), (1, 0.9)));
                Assert.Empty(classifier.Detect(Image(), (7, 0.0)));
                // An explicit empty list keeps nothing, unlike calling without any filter.
                Assert.Empty(classifier.Detect(Image(), new (int, double)[0]));
            }
        }

        [Fact]
        public void SuppressionKeepsTheMostConfidentOfOverlappingBoxes()
        {
            var confident = new Anchor { Size = 0.5f, Objectness = 3 };
            // Both boxes are centred: the confident one is 100 × 50 at (50, 25) and this one is 80
            // × 40 at (60, 30), so their intersection over union is 3200 / 5000 = 0.64.
            var overlapping = new Anchor { Size = 0.4f, Objectness = 2 };
            var apart = new Anchor { Size = 0.1f, X = -3, Y = -3, Objectness = 1 };
            using (var classifier = CreateClassifier(confident, overlapping, apart))
            {
                var kept = classifier.Detect(Image()).ToList();
                // The overlapping box, at sigmoid(2) = 0.8808, is dropped beside the 0.9526 box;
                // the confident box and the apart one, at sigmoid(1) = 0.7311, remain in that
                // order.
                Assert.Equal(2, kept.Count);
                Assert.Equal(new Rectangle(50, 25, 100, 50), kept[0].Area);
                Assert.Equal(0.7311, kept[1].Confidence, 3);

                classifier.NonMaximumSuppressionConfiguration.IsEnabled = false;
                Assert.Equal(3, classifier.Detect(Image()).Count());

                classifier.NonMaximumSuppressionConfiguration.IsEnabled = true;
                classifier.NonMaximumSuppressionConfiguration.Threshold = 0.7f;   // the overlap is 0.64
                Assert.Equal(3, classifier.Detect(Image()).Count());
            }
        }

        [Fact]
        public void LoadNetworkRejectsBlankAndMissingPaths()
        {
            var classifier = ClassifierFactory.Create();
            var existing = Path.GetTempFileName();
            // Each call pairs a bad path with an existing temporary file, so only one argument is
            // at fault; a whitespace path raises ArgumentNullException just as null does.
            Assert.Throws<ArgumentNullException>(() => classifier.LoadNetwork(" ", existing));
            Assert.Throws<ArgumentNullException>(() => classifier.LoadNetwork(existing, null));
            var missing = Assert.Throws<FileNotFoundException>(() => classifier.LoadNetwork("/no/such.cfg", existing));
            Assert.Equal("Could not find configuration file at: /no/such.cfg", missing.Message);
            Assert.Throws<FileNotFoundException>(() => classifier.LoadNetwork(existing, "/no/such.weights"));
        }

        [Fact]
        public void MostProbableKeepsTheFirstOfEqualProbabilities()
        {
            var tie = new Detection(Rectangle.Empty, 1, new Dictionary<int, float> { { 0, 0.1f }, { 1, 0.7f }, { 2, 0.7f } });
            Assert.Equal((1, 0.7f), tie.MostProbable());
            // A lone entry with probability 0 is not chosen, so the pair (0, 0) comes back instead
            // of key 3.
            Assert.Equal((0, 0f), new Detection(Rectangle.Empty, 1, new Dictionary<int, float> { { 3, 0f } }).MostProbable());
            // MostProbable is called as an extension method, so a null detection reaches it and
            // raises ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => ((IDetection)null).MostProbable());
        }
    }
}
