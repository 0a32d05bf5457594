/*
 * Converts DateTime and nullable DateTime values to strings in the shared second-precision format,
 * using invariant culture. It parses them back with the same exact format, so reported and stored
 * dates match.
 */
using System;
using System.Globalization;
using IXVEVO.TouchpointAnalyticsClient.Commons.Properties;
using Newtonsoft.Json;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Json
{
    /// <summary>
    /// Writes and reads dates in DateFormat; null stays null.
    /// </summary>
    public class TouchpointAnalyticsClientDateTimeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Null writes a JSON null, and fractional seconds are dropped.
            writer.WriteValue(((DateTime?)value)?.ToString(TouchpointAnalyticsClientConstants.DateFormat, CultureInfo.InvariantCulture));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value == null) return null;
            // Any string that does not match the format exactly makes ParseExact throw.
            return DateTime.ParseExact((string)reader.Value, TouchpointAnalyticsClientConstants.DateFormat, CultureInfo.InvariantCulture);
        }
    }
}
