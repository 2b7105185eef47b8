using System;
using Newtonsoft.Json;

namespace evdaro.Competition
{
    /// <summary>
    /// Writes a <see cref="Time"/> as its text (hours always shown, full precision) and reads it
    /// back from that text or from a number of 1/10000 seconds.
    /// </summary>
    public class TimeJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Time);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
                writer.WriteNull();
            else
                writer.WriteValue(value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                    return null;
                case JsonToken.Integer:
                    return new Time(Convert.ToInt32(reader.Value));
                default:
                    return new Time(Convert.ToString(reader.Value), true);
            }
        }
    }
}
