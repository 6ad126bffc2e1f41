/*
 * Loads a GB2312 prediction file and a UTF-8 association file with a byte order mark into the
 * StrokeInput singleton once, through a class fixture. The tests then check stroke-prefix
 * prediction, which lines the prediction loader skips, associations as the remainders of longer
 * phrases, literal matching of wildcard-like characters, and false from missing files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using StrokeInputEngine;
using Xunit;

namespace Briteza.Tests.StrokeInput
{
    /// <summary>
    /// <see cref="StrokeInputEngine.StrokeInput"/> is a process-wide singleton whose tables gain their columns on the
    /// first load, so both word files are loaded once for the whole run.
    /// </summary>
    public class StrokeFilesFixture
    {
        public StrokeFilesFixture()
        {
            var folder = Path.Combine(Path.GetTempPath(), "strokes-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var gb2312 = Encoding.GetEncoding("gb2312");

            PredictionFile = Path.Combine(folder, "predictions.txt");
            // Each line holds a stroke code, a tab and a word.
            File.WriteAllText(PredictionFile,
                "1\t一\n" +
                "12\t十\n" +
                "12\t王\n" +
                "1\t2\t三列\n" +     // two tabs: skipped
                "无表\n" +           // no tab: skipped
                "121\t土\n" +
                "\n" +
                "1\t后\n",            // after the first empty line: never read
                gb2312);
            Assert.True(StrokeInputEngine.StrokeInput.Instance.LoadPredictionWordsFromFile(PredictionFile));

            var associationFile = Path.Combine(folder, "associations.txt");
            // One phrase per line; the lines with brackets, %, * and ' check that lookups treat
            // these characters literally.
            File.WriteAllText(associationFile,
                "中国\n中国人\n中国\t队\n中午\n[a]%*b\n[a]%*bc\nxa%bc\nit's\nit'sok\n",
                new UTF8Encoding(true));
            Assert.True(StrokeInputEngine.StrokeInput.Instance.LoadAssociationalWordsFromFile(associationFile));
        }

        public string PredictionFile { get; }
    }

    public class StrokeInputTests : IClassFixture<StrokeFilesFixture>
    {
        private static StrokeInputEngine.StrokeInput Engine => StrokeInputEngine.StrokeInput.Instance;

        private static List<string> Predict(params ChineseStroke[] strokes) => Engine.GetPredictionWords(strokes.ToList()).ToList();

        [Fact]
        public void PredictionsMatchTheStrokePrefixInFileOrder_FromAGb2312File()
        {
            // Horizontal then Vertical matches the codes "12" and "121", returned in file order.
            Assert.Equal(new[] { "十", "王", "土" }, Predict(ChineseStroke.Horizontal, ChineseStroke.Vertical));
            Assert.Equal(new[] { "土" }, Predict(ChineseStroke.Horizontal, ChineseStroke.Vertical, ChineseStroke.Horizontal));
            // No loaded code starts with the dot stroke.
            Assert.Empty(Predict(ChineseStroke.Dot));
        }

        [Fact]
        public void TwoColumnLinesWithoutExactlyOneTab_AndLinesAfterTheFirstEmptyLine_AreSkipped()
        {
            // With no strokes every loaded row matches; "三列", "无表" and "后" are never loaded.
            Assert.Equal(new[] { "一", "十", "王", "土" }, Predict());
        }

        /// <summary>
        /// 中午 does not start with 中国, and 中国 itself is left out.
        /// </summary>
        [Fact]
        public void AssociationsAreTheRemaindersWithoutTheWordItself()
        {
            // The first line has no tab, so "中国\t队" is one phrase of the one-column layout.
            Assert.Equal(new[] { "人", "\t队" }, Engine.GetAssociationalWords("中国").ToList());
        }

        [Fact]
        public void AssociationQueriesEscapeLikeCharacters()
        {
            // Only "[a]%*bc" starts with the literal text, which leaves "c".
            Assert.Equal(new[] { "c" }, Engine.GetAssociationalWords("[a]%*b").ToList());
            // The apostrophe is matched literally too, which leaves "ok".
            Assert.Equal(new[] { "ok" }, Engine.GetAssociationalWords("it's").ToList());
        }

        [Fact]
        public void MissingFilesGiveFalse()
        {
            // A missing file gives false instead of an exception.
            Assert.False(Engine.LoadPredictionWordsFromFile("/no/such/predictions.txt"));
            Assert.False(Engine.LoadAssociationalWordsFromFile("/no/such/associations.txt"));
        }
    }
}
