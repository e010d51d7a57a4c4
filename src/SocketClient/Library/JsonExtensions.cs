/*
 * Serializes any object to JSON text with shared options that include public fields and allow NaN
 * and infinities as named literals.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SocketClient.Library
{
    public static class JsonExtensions
    {
        // Public fields count, as in the game's [Serializable] data classes.
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
        };

        public static string ToJsonString(this object obj)
        {
            // The runtime type is used, so derived members are written; a null obj is serialized
            // as object, giving "null".
            return JsonSerializer.Serialize(obj, obj?.GetType() ?? typeof(object), options);
        }
    }
}
