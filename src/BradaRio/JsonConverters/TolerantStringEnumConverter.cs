/*
 * Json.NET converter for enums and nullable enums. It writes names through the standard
 * StringEnumConverter but reads leniently, so values the enum does not define become a fallback
 * instead of failing deserialization.
 */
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

    public override bool CanConvert(System.Type objectType) => (System.Nullable.GetUnderlyingType(objectType) ?? objectType).IsEnum;

    // Unknown names or numbers map to the enum's TolerantStringEnumConvertDefaultValue (or its default), null stays null for nullable enums.
    public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
    {
        // Nullable enums are unwrapped so that parsing and the fallback use the enum type itself.
        var enumType = System.Nullable.GetUnderlyingType(objectType) ?? objectType;
        // For a plain enum, JSON null yields the enum's zero value.
        if (reader.TokenType == JsonToken.Null)
            return enumType == objectType ? System.Activator.CreateInstance(enumType) : null;
        var text = reader.Value?.ToString();
        // Numbers are converted to the enum's underlying type first, because IsDefined needs that
        // exact type; a long 2 from the reader becomes an int for an int-backed enum.
        if (reader.TokenType == JsonToken.Integer && System.Enum.IsDefined(enumType, System.Convert.ChangeType(reader.Value, System.Enum.GetUnderlyingType(enumType))))
            return System.Enum.ToObject(enumType, reader.Value);
        // TryParse ignores case but also accepts numeric strings and comma-separated names, so
        // IsDefined rejects results such as "99" that are not single defined members.
        if (reader.TokenType == JsonToken.String && System.Enum.TryParse(enumType, text, true, out var parsed) && System.Enum.IsDefined(enumType, parsed))
            return parsed;
        // The attribute is looked up on the enum type, not on the property being read.
        var fallback = (TolerantStringEnumConvertDefaultValueAttribute)System.Attribute.GetCustomAttribute(enumType, typeof(TolerantStringEnumConvertDefaultValueAttribute));
        return fallback != null ? System.Enum.ToObject(enumType, fallback.Value) : System.Activator.CreateInstance(enumType);
    }
}
