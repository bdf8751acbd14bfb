using System;
using Newtonsoft.Json;

namespace DRANOZA.Alvirex.Serialization
{
    /// <summary>
    /// IJsonSerializer over Newtonsoft.Json; without settings, type names are written where the
    /// declared type differs (JsonSerializationSettings.Default).
    /// </summary>
    public class JsonSerializer : IJsonSerializer
    {
        static JsonSerializerSettings ToSettings(JsonSerializationSettings settings)
        {
            return (settings ?? JsonSerializationSettings.Default).ToNewtonsoftSerializtionSettings();
        }

        public string Serialize(object value, JsonSerializationSettings settings = null)
        {
            return JsonConvert.SerializeObject(value, ToSettings(settings));
        }

        /// <summary>
        /// Indented, without type names.
        /// </summary>
        public string Serialize2(object value)
        {
            return JsonConvert.SerializeObject(value, Formatting.Indented, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None });
        }

        public T Deserialize<T>(string value, JsonSerializationSettings settings = null)
        {
            return JsonConvert.DeserializeObject<T>(value, ToSettings(settings));
        }

        public object Deserialize(Type type, string value, JsonSerializationSettings settings = null)
        {
            return JsonConvert.DeserializeObject(value, type, ToSettings(settings));
        }
    }
}
