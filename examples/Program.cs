/*
 * Passes the first command-line argument to one example's Run, with the remaining arguments, and
 * returns that Run's exit code. A missing or unknown command prints the usage text to standard
 * error and returns 2.
 */
using System;
using System.Linq;

namespace Examples
{
    /// <summary>
    /// One command per part; the first argument names the part.
    /// </summary>
    public static class Program
    {
        private const string Usage =
            "usage: mono Examples.exe <command> [arguments]\n" +
            "  strokes <prediction words file> <association file> <stroke digits 1-5> <word>\n" +
            "  classify <network.cfg> <network.weights> <image> [minimum confidence]\n" +
            "  pinyin <dictionary folder> <typed letters> [Han text]\n" +
            "  keyboard <layout.xml> [--predictions w1,w2,...] [key ids...]\n" +
            "  eyetracking <width mm>x<height mm> [--offset x,y,z] [--disconnected] [calibration points x,y ...]\n" +
            "  appx <manifest or package file>";

        public static int Main(string[] args)
        {
            // UTF-8 without a byte order mark, so Han text prints as written and no marker bytes
            // come before the output.
            Console.OutputEncoding = new System.Text.UTF8Encoding(false);
            // With no arguments, Skip(1) gives an empty array and FirstOrDefault gives null, which
            // goes to the default branch.
            var rest = args.Skip(1).ToArray();
            switch (args.FirstOrDefault())
            {
                case "strokes": return StrokesExample.Run(rest);
                case "classify": return ClassifyExample.Run(rest);
                case "pinyin": return PinyinExample.Run(rest);
                case "keyboard": return KeyboardExample.Run(rest);
                case "eyetracking": return EyeTrackingExample.Run(rest);
                case "appx": return AppXExample.Run(rest);
                default:
                    Console.Error.WriteLine(Usage);
                    return 2;
            }
        }
    }
}
