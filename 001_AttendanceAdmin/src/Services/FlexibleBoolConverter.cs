using System.Text.Json;
using System.Text.Json.Serialization;

namespace AttendanceAdmin.Services;

/// <summary>
/// Reads a flag sent as true/false, 0/1 or "true"/"1"; writes a real boolean.
/// </summary>
public class FlexibleBoolConverter : JsonConverter<bool>
{
    public override bool Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) => reader.TokenType switch
    {
        JsonTokenType.True => true,
        JsonTokenType.False => false,
        JsonTokenType.Number => reader.GetInt64() != 0,
        JsonTokenType.String => reader.GetString() is "true" or "1",
        _ => throw new JsonException("A boolean was expected."),
    };

    public override void Write(Utf8JsonWriter writer, bool value, JsonSerializerOptions options) => writer.WriteBooleanValue(value);
}
