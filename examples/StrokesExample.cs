/*
 * Loads a prediction word list and an association list into the shared StrokeInput engine, turns a
 * string of stroke digits into strokes, and prints the words predicted for those strokes and the
 * words associated with a given word. It returns 2 for a wrong argument count, 1 when either file
 * fails to load, and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StrokeInputEngine;

namespace Examples
{
    /// <summary>
    /// strokes &lt;prediction words file&gt; &lt;association file&gt; &lt;stroke digits&gt; &lt;word&gt;
    /// </summary>
    public static class StrokesExample
    {
        public static int Run(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: strokes <prediction words file> <association file> <stroke digits 1-5> <word>");
                return 2;
            }

            var engine = StrokeInput.Instance;
            // The association file is only tried once the prediction file has loaded.
            if (!engine.LoadPredictionWordsFromFile(args[0]))
            {
                Console.Error.WriteLine($"No prediction words file: {args[0]}");
                return 1;
            }
            if (!engine.LoadAssociationalWordsFromFile(args[1]))
            {
                Console.Error.WriteLine($"No association file: {args[1]}");
                return 1;
            }

            // Each character's code minus that of '0' is its digit, so "152" becomes the strokes
            // 1, 5 and 2.
            List<ChineseStroke> strokes = args[2].Select(digit => (ChineseStroke)(digit - '0')).ToList();
            Console.WriteLine($"Strokes {string.Concat(strokes.Select(stroke => stroke.AsString()))}: {string.Join(" ", engine.GetPredictionWords(strokes))}");
            Console.WriteLine($"After {args[3]}: {string.Join(" ", engine.GetAssociationalWords(args[3]))}");
            return 0;
        }
    }
}
