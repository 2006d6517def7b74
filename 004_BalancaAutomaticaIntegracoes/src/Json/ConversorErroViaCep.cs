using System.Text.Json;
using System.Text.Json.Serialization;

namespace BalancaAutomatica.Integracoes.Json;

/// <summary>
/// O campo "erro" do ViaCEP chega como <c>true</c> ou como <c>"true"</c>; os dois contam como erro.
/// Qualquer outro valor conta como sem erro.
/// </summary>
internal sealed class ConversorErroViaCep : JsonConverter<bool>
{
    public override bool Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.True:
                return true;
            case JsonTokenType.String:
                return string.Equals(reader.GetString(), "true", StringComparison.OrdinalIgnoreCase);
            default:
                reader.Skip();
                return false;
        }
    }

    public override void Write(Utf8JsonWriter writer, bool value, JsonSerializerOptions options)
        => writer.WriteBooleanValue(value);
}
