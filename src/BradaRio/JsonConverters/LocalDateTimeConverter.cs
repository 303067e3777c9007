/*
 * Json.NET converter for DateTime and nullable DateTime. It writes round-trip ISO 8601 text and
 * reads values back, shifting UTC values into local time and leaving local and unspecified ones
 * unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace BradaRio.JsonConverters;

public class LocalDateTimeConverter: JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        // The "o" format keeps the Kind, so a UTC time is written with a trailing Z.
        writer.WriteValue(value is System.DateTime date ? date.ToString("o") : value?.ToString());
    }

    public override bool CanConvert(System.Type objectType) => objectType == typeof(System.DateTime) || objectType == typeof(System.DateTime?);

    public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
            return null;
        // A token the reader already produced as a DateTime is used as is. Strings are parsed
        // invariantly with RoundtripKind, so a trailing Z yields Kind Utc, which the next line
        // converts.
        var date = reader.Value is System.DateTime d ? d : System.DateTime.Parse(reader.Value.ToString(), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
        return date.Kind == System.DateTimeKind.Utc ? date.ToLocalTime() : date;
    }
}
