/*
 * Turns activated command keys into two parameterless events, PreviousPredictions and
 * NextPredictions, chosen by the key's prediction-scrolling value. The handler keeps no state and
 * leaves the actual scrolling to subscribers.
 */
using System;
using JetBrains.Annotations;
using Briteza.Common.Logging;
using Briteza.Keyboard.Core.Model.Business.KeyDispatcher;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Command;
using Briteza.Keyboard.Core.Utilities.Extensions;
using Briteza.Keyboard.Core.Utilities.Logging;

namespace Briteza.Keyboard.Core.Model.Business.KeyHandlers.PredictionScrolling
{
    internal class PredictionScrollingKeyHandler : KeyHandler<ICommandKey>, IPredictionScrollingKeyHandler
    {
        private readonly ILog _logger;

        public PredictionScrollingKeyHandler([NotNull] ILog logger, [NotNull] IKeyEventDispatcher keyEventDispatcher)
            : base(keyEventDispatcher)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger), $"The {nameof(logger)} must not be null!");
            _logger.TraceMethod(LogMessageCategories.View, new Arguments(nameof(logger), logger, nameof(keyEventDispatcher), keyEventDispatcher));
        }

        /// <summary>
        /// Raised with EventArgs.Empty; when nothing is subscribed, the activation has no effect.
        /// </summary>
        public event EventHandler? PreviousPredictions;

        public event EventHandler? NextPredictions;

        public override void OnKeyActivated(ICommandKey key)
        {
            _logger.TraceMethod(LogMessageCategories.Prediction, new Arguments(nameof(key), key));

            // Any value other than Previous or Next, including a key with no scrolling meaning,
            // raises nothing.
            var predictionScrolling = key.AsPredictionScrolling();
            if (predictionScrolling == Entities.Layout.Keys.PredictionScrolling.Previous)
            {
                PreviousPredictions?.Invoke(this, EventArgs.Empty);
            }
            else if (predictionScrolling == Entities.Layout.Keys.PredictionScrolling.Next)
            {
                NextPredictions?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
