/*
 * Writes a tab-separated pinyin and word list into a temporary folder, starts the engine on it,
 * and checks paged candidate lookup, associations by Han prefix, learned words moving to the
 * front, shutdown by Dispose, and how validPY adds the ' separator. Lookups return dictionaries
 * that map each word to its pinyin.
 */
using System;
using System.IO;
using System.Linq;
using ImeSogouDotNet;
using Xunit;

namespace Briteza.Tests.ImeSogou
{
    /// <summary>
    /// The engine behind <see cref="ImeSogouDotNet.ImeSogou"/> is one per process, so these tests run one after another
    /// in this class, each starting it on its own word list.
    /// </summary>
    public class ImeSogouTests
    {
        private static ImeSogouDotNet.ImeSogou Start(params string[] lines)
        {
            var folder = Path.Combine(Path.GetTempPath(), "sogou-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, "words.txt"), lines);
            var ime = new ImeSogouDotNet.ImeSogou();
            // Initialize returns 0 on success and some other value on failure.
            Assert.Equal(0, ime.Initialize(folder));
            return ime;
        }

        /// <summary>
        /// The five plain "ni" words sit among longer pinyin, which shows that exact-pinyin
        /// candidates keep file order and leave out "nihao" and "nimen".
        /// </summary>
        private static readonly string[] Words =
        {
            "ni\t你", "ni\t泥", "ni\t尼", "nihao\t你好", "ni\t妮", "nimen\t你们", "ni\t拟", "zhong\t中",
        };

        [Fact]
        public void InitializeStartsTheEngineAndDisposeShutsItDown()
        {
            var ime = Start(Words);
            Assert.NotEmpty(ime.GetCandidateList("ni", 5, 0));
            ime.Dispose();
            // After Dispose a lookup gives an empty result instead of throwing.
            Assert.Empty(ime.GetCandidateList("ni", 5, 0));

            // A folder that does not exist makes Initialize fail.
            Assert.NotEqual(0, ime.Initialize(Path.GetTempPath() + "no-such-folder"));
        }

        [Fact]
        public void CandidatesComeAPageAtATime()
        {
            using (var ime = Start(Words))
            {
                // The arguments are pinyin, page size and page index: page 0 of size 2 holds the
                // first two "ni" words.
                var first = ime.GetCandidateList("ni", 2, 0);
                Assert.Equal(new[] { "你", "泥" }, first.Keys);
                Assert.Equal(new[] { "ni", "ni" }, first.Values);
                Assert.Equal(new[] { "尼", "妮" }, ime.GetCandidateList("ni", 2, 1).Keys);
                // Page 2 holds only the fifth word, and page 3 is empty.
                Assert.Equal(new[] { "拟" }, ime.GetCandidateList("ni", 2, 2).Keys);
                Assert.Empty(ime.GetCandidateList("ni", 2, 3));
                Assert.Equal(new[] { "你", "泥", "尼", "妮", "拟" }, ime.GetCandidateList("ni", 10, 0).Keys);
                // The ' separator still matches the stored "nihao", and the value comes back
                // without it.
                Assert.Equal("nihao", ime.GetCandidateList("ni'hao", 5, 0)["你好"]);
            }
        }

        [Fact]
        public void AssociationsFollowOnFromTheHanTextWithoutTheWordItself()
        {
            using (var ime = Start(Words))
            {
                var associations = ime.GetCandidateAssociate("你", "ni", 5);
                // Words that begin with 你, in file order, leaving out 你 itself.
                Assert.Equal(new[] { "你好", "你们" }, associations.Keys);
                Assert.Equal("nimen", associations["你们"]);
                // The count caps the number of associations.
                Assert.Single(ime.GetCandidateAssociate("你", "ni", 1));
            }
        }

        [Fact]
        public void ALearnedWordComesFirst()
        {
            using (var ime = Start(Words))
            {
                // Learning a known word moves it ahead of the others.
                ime.LearnWord("拟", "ni");
                Assert.Equal(new[] { "拟", "你", "泥" }, ime.GetCandidateList("ni", 3, 0).Keys);

                ime.LearnWord("腻", "ni");
                // A new word is added by learning, and the most recently learned word leads.
                Assert.Equal(new[] { "腻", "拟", "你", "泥", "尼", "妮" }, ime.GetCandidateList("ni", 10, 0).Keys);
            }
        }

        [Fact]
        public void ValidPYInsertsTheSeparatorWhenTheSyllableStopsMatching()
        {
            var ime = new ImeSogouDotNet.ImeSogou();
            // After "ni" the "h" starts a new syllable, so a separator goes in before it.
            Assert.Equal("ni'h", ime.validPY("nih"));
            Assert.Equal("ni'ha", ime.validPY("ni'ha"));
            Assert.Equal("zhuang", ime.validPY("zhuang"));
            Assert.Equal("ni'é", ime.validPY("ni'é"));    // no second separator right after one
            Assert.Equal("ni1", ime.validPY("ni1"));      // a non-letter goes on as it is
            Assert.Equal("n", ime.validPY("n"));
            // Empty input throws.
            Assert.ThrowsAny<ArgumentException>(() => ime.validPY(""));
        }
    }
}
