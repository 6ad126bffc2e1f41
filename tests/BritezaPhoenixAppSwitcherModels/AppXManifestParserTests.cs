/*
 * Writes a fake package folder holding a dummy executable and, optionally, an AppxManifest.xml,
 * then checks what AppXManifestParser.Parse reads: names and logos from the manifest, the first
 * application's id, a shell protocol built from the folder name, and the same instance for a
 * repeated path. It also checks that Parse gives null whenever the manifest is missing or
 * malformed.
 */
using System;
using System.IO;
using Briteza.Phoenix.AppSwitcher.Models.AppX;
using Xunit;

namespace Briteza.Tests.AppSwitcher
{
    public class AppXManifestParserTests
    {
        /// <summary>
        /// Two Application elements; the parser takes the id and the small logo from the first one.
        /// </summary>
        private const string Manifest = @"<Package xmlns='http://schemas.microsoft.com/appx/manifest/foundation/windows10'
         xmlns:uap='http://schemas.microsoft.com/appx/manifest/uap/windows10'>
  <Properties><DisplayName>Notes</DisplayName><Logo>Assets\Store.png</Logo></Properties>
  <Applications>
    <Application Id='App'><uap:VisualElements Square44x44Logo='Assets\Small.png' /></Application>
    <Application Id='Second' />
  </Applications>
</Package>";

        private static string WritePackage(string folderName, string manifest = Manifest)
        {
            // Each call gets its own parent folder, so reusing a package name across tests still
            // gives distinct paths.
            var folder = Path.Combine(Path.GetTempPath(), "appx-" + Guid.NewGuid().ToString("N"), folderName);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Notes.exe"), "");
            if (manifest != null)
            {
                File.WriteAllText(Path.Combine(folder, "AppxManifest.xml"), manifest);
            }
            return folder;
        }

        [Fact]
        public void ParsesTheManifestOfAPackageFolder()
        {
            var folder = WritePackage("Contoso.Notes_1.0.0.0_x64__publisher");
            var manifest = AppXManifestParser.Parse(Path.Combine(folder, "AppxManifest.xml"));

            Assert.Equal("App", manifest.ApplicationId);
            Assert.Equal("Notes", manifest.DisplayName);
            // The protocol joins the folder name's text before the first underscore and after the
            // last one, "Contoso.Notes" + "_" + "publisher", then adds "!" and the application id.
            Assert.Equal(@"shell:appsfolder\Contoso.Notes_publisher!App", manifest.Protocol);
            Assert.Equal(@"Assets\Store.png", manifest.Logo);
            Assert.Equal(@"Assets\Small.png", manifest.Square44x44Logo);
            // Parsing the same path again returns the same instance.
            Assert.Same(manifest, AppXManifestParser.Parse(Path.Combine(folder, "AppxManifest.xml")));
        }

        [Fact]
        public void AnotherFileOfThePackageLeadsToItsManifest()
        {
            var folder = WritePackage("Contoso.Notes_1.0.0.0_x64__publisher");
            // A file beside the manifest leads to the manifest through the folder they share.
            Assert.Equal("App", AppXManifestParser.Parse(Path.Combine(folder, "Notes.exe")).ApplicationId);
        }

        [Fact]
        public void MissingManifestsGiveNull()
        {
            Assert.Null(AppXManifestParser.Parse(null));
            Assert.Null(AppXManifestParser.Parse("/no/such/AppxManifest.xml"));
            // A folder with no manifest gives null even when the path points at a file inside it.
            Assert.Null(AppXManifestParser.Parse(Path.Combine(WritePackage("Contoso.Notes_1.0.0.0_x64__publisher", null), "Notes.exe")));
            // Unparsable XML also gives null instead of an exception.
            Assert.Null(AppXManifestParser.Parse(Path.Combine(WritePackage("Broken_1.0.0.0_x64__publisher", "<Package"), "AppxManifest.xml")));
        }

        [Fact]
        public void AFolderNameWithoutUnderscoresGivesNoProtocol()
        {
            var manifest = AppXManifestParser.Parse(Path.Combine(WritePackage("Notes"), "AppxManifest.xml"));
            Assert.Equal("App", manifest.ApplicationId);
            // Without underscores the protocol is null, while the other fields are still read.
            Assert.Null(manifest.Protocol);
        }

        [Fact]
        public void AResourceDisplayNameThatCannotBeResolvedGivesNull()
        {
            var folder = WritePackage("Contoso.Notes_1.0.0.0_x64__publisher", Manifest.Replace(">Notes<", ">ms-resource:AppName<"));
            var manifest = AppXManifestParser.Parse(Path.Combine(folder, "AppxManifest.xml"));
            Assert.Equal("App", manifest.ApplicationId);
            // An ms-resource reference is left unresolved, so the display name is null.
            Assert.Null(manifest.DisplayName);
        }
    }
}
