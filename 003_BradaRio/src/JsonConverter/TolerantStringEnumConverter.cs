using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BradaRio.JsonConverters;

internal class TolerantStringEnumConverter : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        // Let the string enum converter do it's magic
        var stringEnumConverter = new StringEnumConverter();
        stringEnumConverter.WriteJson(writer, value, serializer);
    }
}
