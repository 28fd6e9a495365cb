using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Sollavo.Util.Serialization {
    /// <summary>
    /// Converter to write javascript formatted dates
    /// </summary>
    public class JavaScriptDateStringConverter : DateTimeConverterBase {
        public JavaScriptDateStringConverter(IsoDateTimeConverter isoDateTimeConverter) {
            m_isoDateTimeConverter = isoDateTimeConverter;
        }

        /// <summary>
        /// Writes javascript formatted dates
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="value"></param>
        /// <param name="serializer"></param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            if (value is DateTime) {
                DateTime dateTime = (DateTime)value;
                if (dateTime.TimeOfDay.TotalSeconds == 0) {
                    string date = dateTime.ToString("MMM dd yyyy");
                    writer.WriteStartConstructor("Date");
                    writer.WriteValue(date);
                    writer.WriteEndConstructor();
                } else {
                    m_isoDateTimeConverter.WriteJson(writer, value, serializer);
                }
                return;
            }
            throw new Exception("Expected date object value.");
        }

        /// <summary>
        /// Reads the JSON representation of the object.
        /// </summary>
        /// <param name="reader">The <see cref="T:Newtonsoft.Json.JsonReader"/> to read from.</param><param name="objectType">Type of the object.</param><param name="existingValue">The existing value of object being read.</param><param name="serializer">The calling serializer.</param>
        /// <returns>
        /// The object value.
        /// </returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            if (reader.TokenType == JsonToken.Null)
                throw new Exception("Cannot convert null value to DateTime.");
            if (reader.TokenType != JsonToken.StartConstructor || string.Compare(reader.Value.ToString(), "Date", StringComparison.Ordinal) != 0)
                throw new Exception(string.Format("Unexpected token or value when parsing date. Token: {0}, Value: {1}", reader.TokenType, reader.Value));

            reader.Read();

            if (reader.TokenType != JsonToken.String) {
                throw new Exception(string.Format("Unexpected token parsing date. Expected String, got {0}.", reader.TokenType));
            }

            DateTime d = DateTime.Parse((String)reader.Value);

            reader.Read();

            if (reader.TokenType != JsonToken.EndConstructor) {
                throw new Exception(string.Format("Unexpected token parsing date. Expected EndConstructor, got {0}.", reader.TokenType));
            }

            return d;
        }

        private IsoDateTimeConverter m_isoDateTimeConverter;
    }
}
