/*
 * Wraps Json.NET as extensions: any object becomes indented JSON text, and JSON text becomes an
 * object of a chosen type.
 */
using Newtonsoft.Json;

namespace Briteza.Common.Extensions
{
    public static class JsonExtensions
    {
        public static string ToJsonIndented(this object value) => JsonConvert.SerializeObject(value, Formatting.Indented);

        public static T FromJson<T>(this string json) => JsonConvert.DeserializeObject<T>(json);
    }
}
