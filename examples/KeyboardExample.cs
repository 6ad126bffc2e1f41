/*
 * Loads a keyboard layout, prints its keys, optionally fills in predictions, then activates each
 * given key id in turn and prints the keys after each. Handlers subscribed before Load print every
 * text, command and prediction key activation, modifier change and view change as it happens. Each
 * key id is looked up among the keys of the view current at that moment.
 */
using System;
using System.IO;
using System.Linq;
using Briteza.Common.Logging;
using Briteza.Keyboard.Core;
using Briteza.Keyboard.Core.ViewModel;

namespace Examples
{
    /// <summary>
    /// keyboard &lt;layout.xml&gt; [--predictions w1,w2,...] [key ids...]
    /// </summary>
    public static class KeyboardExample
    {
        public static int Run(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: keyboard <layout.xml> [--predictions w1,w2,...] [key ids...]");
                return 2;
            }

            var keyIds = args.Skip(1).ToList();
            // Example: with arguments a --predictions hi,ho b, predictions is hi,ho and the key
            // ids left are a and b; without the flag predictions is null.
            var predictions = keyIds.SkipWhile(arg => arg != "--predictions").Skip(1).FirstOrDefault();
            // Removes every argument equal to the flag or to the prediction list, wherever it
            // stands.
            keyIds.RemoveAll(arg => arg == "--predictions" || arg == predictions);

            using (var keyboard = KeyboardFactory.Create(new TextWriterLog(TextWriter.Null)))
            {
                keyboard.TextKeyActivated += (sender, e) =>
                    Console.WriteLine($"  text {e.Key.Text} entered as {e.EffectiveKey?.Text} (modifiers: {e.Modifiers})");
                keyboard.CommandKeyActivated += (sender, e) => Console.WriteLine($"  command {e.Key.Command}");
                keyboard.PredictionKeyActivated += (sender, e) => Console.WriteLine($"  prediction {e.Key.Prediction}");
                keyboard.ModifierStateChanged += (sender, e) => Console.WriteLine($"  modifiers: {e.Value}");
                // Each view change subscribes to the toggle changes of that view's keys, so
                // toggles are printed for every view shown.
                keyboard.ViewChanged += (sender, e) =>
                {
                    Console.WriteLine($"  view: {keyboard.ViewId}");
                    foreach (var key in keyboard.Keys)
                    {
                        key.IsToggledChanged += (toggled, change) => Console.WriteLine($"  {key.Id} toggled: {change.NewValue}");
                    }
                };

                // GetFullPath makes a relative path absolute against the current directory, since
                // new Uri on a relative path throws.
                keyboard.Load(new Uri(Path.GetFullPath(args[0])));
                Console.WriteLine($"layout {keyboard.LayoutId}, language {keyboard.Language.Name} ({keyboard.Language.Code}), " +
                                  $"{keyboard.Rows} rows × {keyboard.Columns} columns, views {string.Join(", ", keyboard.ViewIds)}");
                PrintKeys(keyboard);

                if (predictions != null)
                {
                    keyboard.SetPredictions(predictions.Split(','));
                    PrintKeys(keyboard);
                }

                foreach (var keyId in keyIds)
                {
                    var keyViewModel = keyboard.Keys.FirstOrDefault(key => key.Id == keyId);
                    if (keyViewModel == null)
                    {
                        Console.WriteLine($"{keyId}: no such key in view {keyboard.ViewId}");
                        continue;
                    }

                    Console.WriteLine($"{keyId}:");
                    // Executes the activation command alone, without the press and release
                    // commands.
                    keyViewModel.ActivatedCommand.Execute(null);
                    PrintKeys(keyboard);
                }
            }

            return 0;
        }

        private static void PrintKeys(IKeyboardViewModel keyboard) =>
            Console.WriteLine($"  keys of {keyboard.ViewId}: " +
                              string.Join(" ", keyboard.Keys.Select(key => $"{key.Id}({key.Row},{key.Column})={key.Label}")));
    }
}
