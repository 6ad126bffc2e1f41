using System.Collections.Generic;

namespace Briteza.Keyboard.Core.Utilities.Logging
{
    /// <summary>
    /// A method's arguments for logging, given as name/value pairs: new Arguments("a", 1, "b", null).
    /// </summary>
    internal class Arguments
    {
        private readonly Dictionary<object, object> _values = new Dictionary<object, object>();

        public Arguments(params object[] namesAndValues)
        {
            for (var i = 0; i + 1 < namesAndValues.Length; i += 2)
            {
                _values[namesAndValues[i]] = namesAndValues[i + 1];
            }
        }

        public IReadOnlyDictionary<object, object> Values => _values;
    }
}
