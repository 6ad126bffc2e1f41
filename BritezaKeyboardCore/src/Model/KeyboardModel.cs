/*
 * Holds the keyboard's live state: the loaded layout, modifier state, toggle-key states and
 * current predictions. Either Load overload hands parsing and validation to LayoutLoader and logs
 * before and after. It then swaps in the new layout and clears predictions. ModifierState and
 * ToggleKeyStates are created once per instance and are never replaced.
 */
using Briteza.Common.Logging;
using Briteza.Common.Utils;
using Briteza.Keyboard.Core.Model.Entities.Layout;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;
using Briteza.Keyboard.Core.Model.Entities.Modifiers;
using Briteza.Keyboard.Core.Model.LayoutLoading;
using Briteza.Keyboard.Core.Utilities.Extensions;
using Briteza.Keyboard.Core.Utilities.Logging;

using System;
using System.Collections.Generic;
using System.IO;


namespace Briteza.Keyboard.Core.Model
{
	internal class KeyboardModel : DisposableBase, IKeyboardModel
	{
		private readonly ILog _logger;

		public KeyboardModel(ILog logger)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}


		/// <summary>
		/// Replaced only by Load. If the loader throws, the previous layout and predictions stay as
		/// they were, because the assignment happens after loading.
		/// </summary>
		public ILayout Layout { get; private set; }
		public ModifierState ModifierState { get; } = new ModifierState();
		public IReadOnlyList<string> Predictions { get; set; }
		public IDictionary<IToggleKey, bool> ToggleKeyStates { get; } = new Dictionary<IToggleKey, bool>();

		public void Load(Uri uri)
		{
			_logger.TraceMethod(LogMessageCategories.Layout, arguments: new Arguments("uri", uri));
			_logger.InfoCallerData(GetType().Name, $"{LogMessageCategories.Layout} - Loading layout file {uri}...");

			Layout = LayoutLoader.LoadAndValidateXmlFile(uri);
			// Cleared so that predictions computed for the previous layout are not kept against
			// the new one.
			Predictions = null;

			_logger.InfoCallerData(GetType().Name, $"{LogMessageCategories.Layout} - Loaded layout file {uri}.");
		}

		public void Load(Stream stream)
		{
			_logger.TraceMethod(LogMessageCategories.Layout);
			_logger.InfoCallerData(GetType().Name, $"{LogMessageCategories.Layout} - Loading layout file from stream...");

			Layout = LayoutLoader.LoadAndValidateXmlFile(stream);
			Predictions = null;

			_logger.InfoCallerData(GetType().Name, $"{LogMessageCategories.Layout} - Loaded layout file from stream.");
		}
	}
}
