/*
 * Parses JSON text with Newtonsoft's reader into a JToken tree, then ToPlain walks that tree
 * recursively and rebuilds it from standard collections and primitives. Deserialize returns null
 * for null input and for text the reader rejects.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Base.TOOL.MiniJSON
{
    /// <summary>
    /// Reads JSON into plain objects: objects as Dictionary&lt;string, object&gt;, arrays as
    /// List&lt;object&gt;, integers as long, other numbers as double, and bool, string or null.
    /// Text that is not JSON gives null.
    /// </summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                // DateParseHandling.None keeps date-looking strings as String tokens, so they come
                // out as the same text and not as DateTime values.
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                {
                    return ToPlain(JToken.ReadFrom(reader));
                }
            }
            catch (JsonException)
            {
                // Parse errors are JsonException subclasses, so malformed text returns null here
                // and is never thrown to the caller.
                return null;
            }
        }

        private static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (var property in ((JObject)token).Properties())
                    {
                        dict[property.Name] = ToPlain(property.Value);
                    }
                    return dict;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (var item in (JArray)token)
                    {
                        list.Add(ToPlain(item));
                    }
                    return list;
                case JTokenType.Integer:
                    return token.Value<long>();
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    // String tokens, and any other token type not handled above, come back as the
                    // token's ToString text.
                    return token.ToString();
            }
        }
    }
}
