using System.Text.Json;
using System.Text.Json.Serialization;

namespace BalancaAutomatica.Integracoes.Json;

/// <summary>
/// Lê o texto do campo; qualquer outro tipo de valor é pulado e vira null.
/// </summary>
internal sealed class ConversorTextoOuNulo : JsonConverter<string?>
{
    public override bool HandleNull => true;

    public override string? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.String)
            return reader.GetString();

        reader.Skip();
        return null;
    }

    public override void Write(Utf8JsonWriter writer, string? value, JsonSerializerOptions options)
    {
        if (value is null)
            writer.WriteNullValue();
        else
            writer.WriteStringValue(value);
    }
}
