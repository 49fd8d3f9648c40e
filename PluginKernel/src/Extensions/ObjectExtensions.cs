/*
 * Serializes any object to a JSON string with Newtonsoft.Json in the given formatting.
 */
using Newtonsoft.Json;

namespace PluginKernel.Extensions
{
    public static class ObjectExtensions
    {
        public static string ToJson(this object value, Formatting formatting) => JsonConvert.SerializeObject(value, formatting);
    }
}
