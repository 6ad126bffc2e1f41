/*
 * Contract for a command key handler that reports requests for the previous or next predictions as
 * plain events without data.
 */
using System;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Command;

namespace Briteza.Keyboard.Core.Model.Business.KeyHandlers.PredictionScrolling
{
    internal interface IPredictionScrollingKeyHandler : IKeyHandler<ICommandKey>, IDisposable
    {
        event EventHandler PreviousPredictions;

        event EventHandler NextPredictions;
    }
}
