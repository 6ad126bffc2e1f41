/*
 * Turns a layout source, either a URI or a stream, into an ILayout by running a parser and then a
 * validator. Callers can inject either one. A null argument falls back to the XML parser or the
 * default validator, so the plain call parses XML and checks its groups.
 */
using System.IO;
using Briteza.Keyboard.Core.Model.Entities.Layout;
using Briteza.Keyboard.Core.Model.LayoutLoading.Parsing;
using Briteza.Keyboard.Core.Model.LayoutLoading.Validation;

namespace Briteza.Keyboard.Core.Model.LayoutLoading
{
    internal static class LayoutLoader
    {
        public static ILayout LoadAndValidateXmlFile(System.Uri path, ILayoutParser layoutParser = null, ILayoutValidator layoutValidator = null)
        {
            if (layoutParser == null)
            {
                layoutParser = new XmlLayoutParser();
            }

            if (layoutValidator == null)
            {
                layoutValidator = new LayoutValidator();
            }

            var layout = layoutParser.Parse(path);
            // The validator runs before anything is returned, so when it throws, the caller gets
            // no layout.
            layoutValidator.Validate(layout);

            return layout;
        }

        public static ILayout LoadAndValidateXmlFile(Stream stream, ILayoutParser layoutParser = null, ILayoutValidator layoutValidator = null)
        {
            if (layoutParser == null)
            {
                layoutParser = new XmlLayoutParser();
            }

            if (layoutValidator == null)
            {
                layoutValidator = new LayoutValidator();
            }

            var layout = layoutParser.Parse(stream);
            layoutValidator.Validate(layout);

            return layout;
        }
    }
}
