/*
 * Feeds the typed letters one at a time through the engine's validPY, starts the engine with the
 * dictionary folder, then prints a page of PageSize candidates for the typed text. With a third
 * argument it also prints associations for that Han text; it then learns the last candidate and
 * lists the candidates again. Exit code 2 means too few arguments, 1 a failed start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ImeSogouDotNet;

namespace Examples
{
    /// <summary>
    /// pinyin &lt;dictionary folder&gt; &lt;typed letters&gt; [Han text]
    /// </summary>
    public static class PinyinExample
    {
        private const int PageSize = 5;

        public static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: pinyin <dictionary folder> <typed letters> [Han text]");
                return 2;
            }

            using (var ime = new ImeSogou())
            {
                var typed = "";
                foreach (var letter in args[1])
                {
                    // Each call gets the previous result plus the next letter, so every printed
                    // line shows what validPY has made of the input so far.
                    typed = ime.validPY(typed + letter);
                    Console.WriteLine($"typed: {typed}");
                }

                var result = ime.Initialize(args[0]);
                // Any nonzero result counts as failure.
                if (result != 0)
                {
                    Console.Error.WriteLine($"The engine did not start ({result}): no word list in {args[0]}");
                    return 1;
                }

                var candidates = ime.GetCandidateList(typed, PageSize, 0);
                Print($"candidates for {typed}", candidates);

                if (args.Length > 2)
                {
                    Print($"associations for {args[2]}", ime.GetCandidateAssociate(args[2], typed, PageSize));
                }

                if (candidates.Any())
                {
                    var last = candidates.Last();
                    Console.WriteLine($"learning {last.Key} ({last.Value})");
                    ime.LearnWord(last.Key, last.Value);
                    Print($"candidates for {typed}", ime.GetCandidateList(typed, PageSize, 0));
                }
            }

            return 0;
        }

        private static void Print(string title, Dictionary<string, string> words) =>
            Console.WriteLine($"{title}: {string.Join(" ", words.Select(word => $"{word.Key}({word.Value})"))}");
    }
}
