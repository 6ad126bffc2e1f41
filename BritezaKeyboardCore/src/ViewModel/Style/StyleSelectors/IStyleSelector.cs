/*
 * A set of trigger names that can be compared with other selectors for equality.
 */
using System;
using System.Collections.Generic;

namespace Briteza.Keyboard.Core.ViewModel.Style.StyleSelectors
{
    public interface IStyleSelector : IEquatable<IStyleSelector>
    {
        ISet<string> Triggers { get; }
    }
}
