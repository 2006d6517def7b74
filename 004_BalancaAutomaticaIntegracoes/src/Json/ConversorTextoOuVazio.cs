using System.Text.Json;
using System.Text.Json.Serialization;

namespace BalancaAutomatica.Integracoes.Json;

/// <summary>
/// Lê o texto do campo; null ou qualquer outro tipo de valor vira "" em vez de falhar o corpo.
/// </summary>
internal sealed class ConversorTextoOuVazio : JsonConverter<string>
{
    public override bool HandleNull => true;

    public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.String)
            return reader.GetString() ?? string.Empty;

        reader.Skip();
        return string.Empty;
    }

    public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
        => writer.WriteStringValue(value);
}
