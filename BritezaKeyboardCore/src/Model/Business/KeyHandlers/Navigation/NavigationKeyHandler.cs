/*
 * Turns activated command keys into navigation. A key that yields a target either goes back in the
 * navigator's history or moves to the view it names. Navigator failures raised as
 * InvalidOperationException, such as going back in Navigator with fewer than two entries, are
 * logged as warnings and do not propagate.
 */
using System;
using JetBrains.Annotations;
using Briteza.Common.Logging;
using Briteza.Keyboard.Core.Model.Business.KeyDispatcher;
using Briteza.Keyboard.Core.Model.Business.Navigation;
using Briteza.Keyboard.Core.Model.Entities.Commands;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Command;
using Briteza.Keyboard.Core.Utilities.Extensions;
using Briteza.Keyboard.Core.Utilities.Logging;

namespace Briteza.Keyboard.Core.Model.Business.KeyHandlers.Navigation
{
    internal class NavigationKeyHandler : KeyHandler<ICommandKey>, INavigationKeyHandler
    {
        private readonly ILog _logger;
        private readonly INavigator _navigator;

        internal NavigationKeyHandler([NotNull] ILog logger, [NotNull] INavigator navigator, [NotNull] IKeyEventDispatcher keyEventDispatcher)
            : base(keyEventDispatcher)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger), $"The {nameof(logger)} must not be null!");
            _navigator = navigator ?? throw new ArgumentNullException(nameof(navigator), $"The {nameof(navigator)} must not be null!");

            _logger.TraceMethod(LogMessageCategories.View, new Arguments(nameof(logger), logger, nameof(navigator), navigator, nameof(keyEventDispatcher), keyEventDispatcher));
        }

        public override void OnKeyActivated(ICommandKey key)
        {
            _logger.TraceMethod(LogMessageCategories.View, new Arguments(nameof(key), key));

            // The out flag is used below to log a key that yields no target but has hasCommand
            // set; keys with neither are ignored quietly.
            var target = key.ExtractNavigationTarget(out var hasCommand);

            if (target != null)
            {
                _logger.PrefixedMethodDebug(LogMessageCategories.View, $"Navigation key activated: [target: {target}]!");

                try
                {
                    // Back is matched case-insensitively, so back or BACK also goes back; any
                    // other string is passed on unchanged as a view id.
                    if (target.Equals(NavigationCommands.Back, StringComparison.OrdinalIgnoreCase))
                    {
                        _navigator.NavigateBack();
                    }
                    else
                    {
                        _navigator.NavigateToView(target);
                    }
                }
                catch (InvalidOperationException e)
                {
                    // Only InvalidOperationException is caught; any other exception from the
                    // navigator propagates out of this handler.
                    _logger.WarnCallerData(GetType().Name, $"{LogMessageCategories.View} - Issue attempting to navigate.", e);
                }
            }
            else if (hasCommand)
            {
                _logger.PrefixedMethodDebug(LogMessageCategories.View, $"Missing a target view in {key}!");
            }
        }
    }
}
