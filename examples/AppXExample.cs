/*
 * Prints the fields of the AppX manifest parsed for the one path given on the command line.
 */
using System;
using Briteza.Phoenix.AppSwitcher.Models.AppX;

namespace Examples
{
    /// <summary>
    /// appx &lt;manifest or package file&gt;
    /// </summary>
    public static class AppXExample
    {
        public static int Run(string[] args)
        {
            // Exit code 2 means wrong arguments, 1 means the parser returned no manifest, 0 means
            // the fields were printed.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: appx <manifest or package file>");
                return 2;
            }

            var manifest = AppXManifestParser.Parse(args[0]);
            if (manifest == null)
            {
                Console.WriteLine($"No AppX manifest for {args[0]}");
                return 1;
            }

            Console.WriteLine($"application id: {manifest.ApplicationId}");
            Console.WriteLine($"display name: {manifest.DisplayName}");
            Console.WriteLine($"protocol: {manifest.Protocol}");
            Console.WriteLine($"logo: {manifest.Logo}");
            Console.WriteLine($"square 44x44 logo: {manifest.Square44x44Logo}");
            return 0;
        }
    }
}
