/*
 * Contract for reading a layout from a uri or from an open stream into an ILayout.
 */
using System;
using System.IO;
using Briteza.Keyboard.Core.Model.Entities.Layout;

namespace Briteza.Keyboard.Core.Model.LayoutLoading.Parsing
{
    internal interface ILayoutParser
    {
        #region Methods

        ILayout Parse(Uri path);

        ILayout Parse(Stream stream);

        #endregion
    }
}
