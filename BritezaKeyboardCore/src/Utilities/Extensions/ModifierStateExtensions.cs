/*
 * Converts between a ModifierState with six boolean flags and the Modifiers flags value that key
 * translation uses as a lookup key. It also tests whether any of the six flags is set.
 */
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;
using Briteza.Keyboard.Core.Model.Entities.Modifiers;

namespace Briteza.Keyboard.Core.Utilities.Extensions
{
	public static class ModifierStateExtensions
	{
		public static bool AnyModifierPressed(this ModifierState modifierState) =>
			modifierState.Alt
			|| modifierState.AltGr
			|| modifierState.CapsLock
			|| modifierState.Ctrl
			|| modifierState.Fn
			|| modifierState.Shift;

		/// <summary>
		/// Each set boolean ORs in its flag. Holding Ctrl and Shift together gives Ctrl | Shift,
		/// and holding nothing gives None.
		/// </summary>
		public static Modifiers AsBitwise(this ModifierState modifierState)
		{
			var ret = Modifiers.None;

			if (modifierState.Ctrl)
				ret |= Modifiers.Ctrl;

			if (modifierState.Alt)
				ret |= Modifiers.Alt;

			if (modifierState.AltGr)
				ret |= Modifiers.AltGr;

			if (modifierState.Shift)
				ret |= Modifiers.Shift;

			if (modifierState.CapsLock)
				ret |= Modifiers.CapsLock;

			if (modifierState.Fn)
				ret |= Modifiers.Fn;

			return ret;
		}

		/// <summary>
		/// Builds a new ModifierState rather than updating an existing one.
		/// </summary>
		public static ModifierState AsModifierState(this Modifiers modifiers)
		{
			return new ModifierState
			{
				Alt = modifiers.HasFlag(Modifiers.Alt),
				AltGr = modifiers.HasFlag(Modifiers.AltGr),
				Ctrl = modifiers.HasFlag(Modifiers.Ctrl),
				CapsLock = modifiers.HasFlag(Modifiers.CapsLock),
				Fn = modifiers.HasFlag(Modifiers.Fn),
				Shift = modifiers.HasFlag(Modifiers.Shift)
			};
		}
	}
}
