using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Renvato.Common
{
    /// <summary>
    ///     Writes a date as round-trip ISO 8601 ("o") and reads it back.
    /// </summary>
    public sealed class DateConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value is DateTime date)
            {
                return date;
            }

            return DateTime.ParseExact((string)reader.Value, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
    }
}
