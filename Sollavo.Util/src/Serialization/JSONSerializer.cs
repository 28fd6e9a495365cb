using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Converters;

namespace Sollavo.Util.Serialization {
    /// <summary>
    /// Static methods for serializing to and from JSON.
    /// </summary>
    public class JSONSerializer {
        /// <summary>
        /// Built once per AppDomain and shared by the overloads that pass s_settings, so every such
        /// call serializes dates, enums and nulls the same way.
        /// </summary>
        static JSONSerializer() {
            s_settings = new JsonSerializerSettings();

            List<JsonConverter> converters = new List<JsonConverter>();
            // IsoDateTimeConverter writes DateTime values as ISO 8601 text.
            converters.Add(new IsoDateTimeConverter());
            converters.Add(new JsonEnumConverter());

            s_settings = new JsonSerializerSettings();
            s_settings.Converters = converters;
            // Include writes null members as explicit nulls, e.g. {"Name":null}, instead of
            // leaving them out.
            s_settings.NullValueHandling = NullValueHandling.Include;       
               
        }

        /// <summary>
        /// Static method for creating object from JSON text
        /// </summary>
        /// <param name="value">The string containing a JSON representation of the object</param>
        /// <param name="type">The type of object</param>
        public static object deserializeFromString(string value, Type type) {
            // Returns object, so the caller must cast to the requested type.
            return JsonConvert.DeserializeObject(value, type,s_settings);
        }

        /// <summary>
        /// Static method for creating an object from JSON text
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value">The string containing a JSON representation of the object</param>
        /// <returns></returns>
        public static T deserializeFromString<T>(string value) {
            return JsonConvert.DeserializeObject<T>(value);
        }

        /// <summary>
        /// Creates a JSON representation of the object. 
        /// </summary>
        /// <typeparam name="T">The type of object to write</typeparam>
        /// <param name="value">The object to write</param>
        /// <returns></returns>
        public static string serializeToString<T>(T value) {
            // Formatting.None gives single-line output with no indentation or line breaks.
            return  JsonConvert.SerializeObject(value, Formatting.None,s_settings);
        }

        private static JsonSerializerSettings s_settings;
    }
}
