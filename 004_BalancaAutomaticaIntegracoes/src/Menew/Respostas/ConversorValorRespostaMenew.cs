/*
 * Reads a `result` or `error` value into ValorRespostaMenew. A JSON string fills Texto, and an
 * object is deserialized into Objeto with the same options. Every other token gives null. Writing
 * reverses this.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BalancaAutomatica.Integracoes.Menew.Respostas;

internal sealed class ConversorValorRespostaMenew : JsonConverter<ValorRespostaMenew?>
{
    public override ValorRespostaMenew? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.String:
                return new ValorRespostaMenew { Texto = reader.GetString() };

            case JsonTokenType.StartObject:
                return new ValorRespostaMenew
                {
                    Objeto = JsonSerializer.Deserialize<ObjetoRespostaMenew>(ref reader, options)
                };

            // Skip leaves the reader past a whole array, so reading of the enclosing object
            // continues.
            default:
                // true, false, número, array ou null: não mensagem nem objeto
                reader.Skip();
                return null;
        }
    }

    public override void Write(Utf8JsonWriter writer, ValorRespostaMenew? value, JsonSerializerOptions options)
    {
        ArgumentNullException.ThrowIfNull(writer);

        switch (value)
        {
            // Texto is checked first, so a value with both properties set is written only as a
            // string.
            case { Texto: { } texto }:
                writer.WriteStringValue(texto);
                break;

            case { Objeto: { } objeto }:
                JsonSerializer.Serialize(writer, objeto, options);
                break;

            default:
                writer.WriteNullValue();
                break;
        }
    }
}
