/*
 * Holds a layout's language as an immutable name and code pair, both shown by ToString.
 */
namespace Briteza.Keyboard.Core.Model
{
    /// <summary>
    /// The language of a loaded layout.
    /// </summary>
    public class Language
    {
        public Language(string name, string code)
        {
            Name = name;
            Code = code;
        }

        public string Name { get; }

        public string Code { get; }

        public override string ToString() => $"{nameof(Name)}: {Name}, {nameof(Code)}: {Code}";
    }
}
