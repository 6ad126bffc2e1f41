/*
 * Keeps a stack of visited view ids and raises Navigate for each move. The top of the stack is the
 * current view. NavigateBack removes the current view and the previous one, then enters the
 * previous view again through NavigateToView, which pushes it back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Briteza.Common.Logging;
using Briteza.Keyboard.Core.Model.Business.Navigation;
using Briteza.Keyboard.Core.Utilities.EventArgs;
using Briteza.Keyboard.Core.Utilities.Extensions;
using Briteza.Keyboard.Core.Utilities.Logging;

namespace Briteza.Keyboard.Core.Model.Business.Navigation
{
    internal class Navigator : INavigator
    {
        private readonly ILog _logger;

        private readonly Stack<string> _history = new Stack<string>();

        internal Navigator(ILog logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger), $"The {nameof(logger)} must not be null!");
            _logger.TraceMethod(LogMessageCategories.View, new Arguments(nameof(logger), logger));
        }

        public event EventHandler<ValueEventArgs<string>?>? Navigate;

        public void NavigateToView(string viewId)
        {
            _logger.TraceMethod(LogMessageCategories.View, new Arguments(nameof(viewId), viewId));

            // Asking for the current view again raises Navigate without adding a duplicate entry;
            // the comparison is ordinal and case-sensitive.
            if (_history.Count == 0 || !string.Equals(_history.Peek(), viewId, StringComparison.Ordinal))
            {
                _history.Push(viewId);
            }

            Navigate?.Invoke(this, new ValueEventArgs<string>(viewId));
        }

        public void NavigateBack()
        {
            // Going back needs both a current view and a previous one.
            if (_history.Count < 2)
            {
                throw new InvalidOperationException("Attempted to navigate back with no history!");
            }
            
            _history.Pop(); // Pop current view off the history stack

            // Example: with history A, B, C, this pops C and then B, and NavigateToView(B) pushes
            // B back, leaving A, B.
            var previousViewId = _history.Pop();
            NavigateToView(previousViewId);
        }
    }
}
