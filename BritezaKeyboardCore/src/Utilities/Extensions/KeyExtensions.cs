/*
 * Interprets layout keys. It maps a modifiable key to its variant for the current modifier
 * combination, and it reads command keys whose command string starts with a known prefix. Command
 * parsing splits on the separator, takes the last segment and parses it case-insensitively into an
 * enum. It gives None when the key, its command or that segment does not match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briteza.Keyboard.Core.Model.Entities.Commands;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Command;
using Briteza.Keyboard.Core.Model.Entities.Modifiers;

namespace Briteza.Keyboard.Core.Utilities.Extensions
{
    public static class KeyExtensions
    {
        /// <summary>
        /// Looks up the key's Modifiers map using the flag form of the state. For example, with
        /// only Shift held and Modifiers[Shift] = "A", it returns the first key in keys whose Id
        /// equals "A" ordinally, or default when there is none. A key with no map, or no entry for
        /// that combination, is returned unchanged, and a null state gives default.
        /// </summary>
        public static T Translate<T>(this T key, IEnumerable<T> keys, ModifierState state) where T : IModifiableKey
        {
            if (state == null)
            {
                return default(T);
            }

            var bitwiseState = state.AsBitwise();

            return (key.Modifiers == null) || (!key.Modifiers.ContainsKey(bitwiseState)) ?
                key :
                keys.FirstOrDefault(k =>
                    k.Id.Equals(key.Modifiers[bitwiseState], StringComparison.Ordinal));
        }

        public static Modifiers AsModifier(this ICommandKey key) =>
            key?.Command?.StartsWith(KeyboardCommands.Modifier, StringComparison.OrdinalIgnoreCase) != true ?
                Modifiers.None :
                Enum.TryParse(key.Command.Split(KeyboardCommands.CommandSeparator).LastOrDefault(), ignoreCase: true, out Modifiers modifier) ? modifier : Modifiers.None;

        public static Function AsFunction(this ICommandKey key) =>
            key?.Command?.StartsWith(KeyboardCommands.Function, StringComparison.OrdinalIgnoreCase) != true ?
                Function.None :
                Enum.TryParse(key.Command.Split(KeyboardCommands.CommandSeparator).LastOrDefault(), ignoreCase: true, out Function function) ?
                    function :
                    Function.None;

        public static PredictionScrolling AsPredictionScrolling(this ICommandKey key) =>
            key?.Command?.StartsWith(KeyboardCommands.PredictionScrolling, StringComparison.OrdinalIgnoreCase) != true ?
                PredictionScrolling.None :
                Enum.TryParse(key.Command.Split(KeyboardCommands.CommandSeparator).LastOrDefault(), ignoreCase: true, out PredictionScrolling predictionScrolling) ?
                    predictionScrolling :
                    PredictionScrolling.None;

        public static bool IsNavigationKey(this ICommandKey key) =>
            key?.Command?.StartsWith(KeyboardCommands.Navigate, StringComparison.OrdinalIgnoreCase) == true ;

        public static string ExtractNavigationTarget(this ICommandKey commandKey) => commandKey.ExtractNavigationTarget(out var _);
        public static string ExtractNavigationTarget(this ICommandKey commandKey, out bool isNavigationKey)
        {
            
            // For a navigation key this returns the text after the last separator, or the whole
            // command if it has no separator. Any other key gives null.
            isNavigationKey = commandKey.IsNavigationKey();
            if (isNavigationKey)
            {
                return commandKey.Command.Split(KeyboardCommands.CommandSeparator)
                    .LastOrDefault();
            }

            return null;
        }
    }
}
