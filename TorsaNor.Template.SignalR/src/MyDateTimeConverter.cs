/*
 * Json.NET converter for DateTime values stored as a string of Unix seconds, read back as local
 * time.
 */
using Newtonsoft.Json;
using System;

namespace TorsaNor.Template.SignalR
{
    public class MyDateTimeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The token must be a string; for a JSON number the value is a boxed long, and this
            // cast throws. E.g. "60" becomes 1970-01-01 00:01:00 UTC, returned in local time.
            long second = long.Parse((string)reader.Value);
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dt = dt.AddSeconds(second);
            return dt.ToLocalTime();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The value is made UTC first so that local times round-trip; the cast to long drops
            // fractions of a second.
            DateTime dt = ((DateTime)value).ToUniversalTime();
            long second = (long)(dt - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            writer.WriteValue(second.ToString());
        }
    }
}
