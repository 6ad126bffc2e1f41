using System;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Command;

namespace Briteza.Keyboard.Core.Model.Business.KeyHandlers.Navigation
{
    /// <summary>
    /// Turns the navigation command keys into navigator calls.
    /// </summary>
    internal interface INavigationKeyHandler : IKeyHandler<ICommandKey>, IDisposable
    {
    }
}
