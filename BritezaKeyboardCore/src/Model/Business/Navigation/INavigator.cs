/*
 * Contract for moving to a layout view by its id or back again, with Navigate carrying a string
 * value.
 */
using System;
using Briteza.Keyboard.Core.Utilities.EventArgs;

namespace Briteza.Keyboard.Core.Model.Business.Navigation
{
    internal interface INavigator
    {
        event EventHandler<ValueEventArgs<string>> Navigate;

        void NavigateToView(string viewId);

        void NavigateBack();
    }
}
