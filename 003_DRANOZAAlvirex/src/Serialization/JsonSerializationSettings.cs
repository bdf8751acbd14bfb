/*
 * Maps the library's own type-name setting onto Newtonsoft.Json settings. The first time the class
 * is touched, it also installs a process-wide JsonConvert default that writes no type names.
 * Callers pick a JsonSerializationTypeNameHandling value, and ToNewtonsoftSerializtionSettings
 * turns it into a JsonSerializerSettings instance.
 */
using Newtonsoft.Json;
 using Newtonsoft.Json.Serialization;
 using NewtonsoftJsonConvert = Newtonsoft.Json.JsonConvert;
namespace DRANOZA.Alvirex.Serialization
{
    public class JsonSerializationSettings
    {
        public JsonSerializationTypeNameHandling TypeNameHandling { get; set; }


        /// <summary>
        /// Builds a new object on every read, so changing the returned settings never affects later
        /// callers. It uses Auto, unlike the None used for the global default below.
        /// </summary>
        public static JsonSerializationSettings Default
        {
            get
            {
                JsonSerializationSettings settings = new JsonSerializationSettings();
                settings.TypeNameHandling = JsonSerializationTypeNameHandling.Auto;
                return settings;
            }
        }
        private Newtonsoft.Json.TypeNameHandling ToNewtonsoftTypeNameHamdling(JsonSerializationTypeNameHandling value)
        {
            switch (value)
            {
                case JsonSerializationTypeNameHandling.None:
                    return Newtonsoft.Json.TypeNameHandling.None;
                case JsonSerializationTypeNameHandling.All:
                    return Newtonsoft.Json.TypeNameHandling.All;
                case JsonSerializationTypeNameHandling.Objects:
                    return Newtonsoft.Json.TypeNameHandling.Objects;
                case JsonSerializationTypeNameHandling.Arrays:
                    return Newtonsoft.Json.TypeNameHandling.Arrays;
            }

            // Any value not listed above, Auto included, falls through to Auto. For example,
            // Objects maps to Objects, while an undefined enum number maps to Auto.
            return Newtonsoft.Json.TypeNameHandling.Auto;
        }
        internal JsonSerializerSettings ToNewtonsoftSerializtionSettings()
        {
            var serializationSettings = new JsonSerializerSettings();
            serializationSettings.TypeNameHandling = ToNewtonsoftTypeNameHamdling(this.TypeNameHandling);
            return serializationSettings;
        }
        /// <summary>
        /// Runs once, before the first instance is made or a static member is read, and replaces
        /// JsonConvert.DefaultSettings for the whole process, so plain JsonConvert calls then emit
        /// no type names.
        /// </summary>
        static JsonSerializationSettings()
        {
            Newtonsoft.Json.JsonConvert.DefaultSettings = () =>
            {
                return new JsonSerializationSettings { TypeNameHandling = JsonSerializationTypeNameHandling.None }.ToNewtonsoftSerializtionSettings();
            };
        }
    }
}
