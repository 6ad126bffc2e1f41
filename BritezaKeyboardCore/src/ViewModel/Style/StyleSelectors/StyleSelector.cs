/*
 * Keeps a selector's triggers as an uppercased set, so selectors holding the same triggers in any
 * order or casing compare and hash alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Briteza.Keyboard.Core.ViewModel.Style.StyleSelectors
{
    /// <summary>
    /// A &lt;see cref="StyleSelector"/&gt;, any set of attributes that can be used to describe some string of content through style classes.
    /// </summary>
    public class StyleSelector : IStyleSelector, IEquatable<IStyleSelector>
    {
        public StyleSelector(params string[] triggers)
        {
            // Null or empty input is rejected, so every selector holds at least one trigger.
            if (triggers == null || !triggers.Any())
            {
                throw new ArgumentException("Must provide at least one trigger!");
            }

            // Invariant uppercasing makes triggers case-insensitive and merges duplicates, so
            // ("bold", "Bold") stores the single trigger "BOLD".
            Triggers = new HashSet<string>(triggers.Select(s => s.ToUpperInvariant()));
        }

        public ISet<string> Triggers { get; }

        public bool Equals(IStyleSelector other)
        {
            if (other == null)
            {
                return false;
            }

            // A count mismatch ends the check before the full set comparison.
            if (Triggers.Count != other?.Triggers.Count)
            {
                return false;
            }

            return Triggers.SetEquals(other.Triggers);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Only objects of the exact same runtime type can be equal here.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((StyleSelector)obj);
        }

        public override int GetHashCode()
        {
            if (Triggers != null)
            {
                unchecked
                {
                    // Summing element hashes makes the result independent of set enumeration
                    // order, matching SetEquals.
                    var hash = 17;
                    foreach (var trigger in Triggers)
                    {
                        var s = trigger.ToUpperInvariant();
                        hash += (s != null ? s.GetHashCode() : 0);
                    }

                    return hash;
                }
            }

            return 0;
        }
    }
}
