/*
 * Reads the `cod` field as a nullable decimal, accepting integer text or any JSON number and
 * mapping every other token to null, and writes it back as a number or null.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BalancaAutomatica.Integracoes.Menew.Respostas;

internal sealed class ConversorCodigoMenew : JsonConverter<decimal?>
{
    public override decimal? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            // Text such as "200.5" or "abc" fails the integer parse and falls through to default,
            // so it yields null.
            case JsonTokenType.String
                when int.TryParse(reader.GetString(), NumberStyles.Integer, CultureInfo.InvariantCulture,
                    out int inteiro):
                return inteiro;

            case JsonTokenType.Number
                when reader.TryGetDecimal(out decimal numero):
                return numero;

            // Skip moves past a whole object or array, so reading resumes at the next property.
            default:
                // false, objeto, array ou null não fazem parte do contrato de `cod`
                reader.Skip();
                return null;
        }
    }

    public override void Write(Utf8JsonWriter writer, decimal? value, JsonSerializerOptions options)
    {
        ArgumentNullException.ThrowIfNull(writer);

        if (value is { } numero)
            writer.WriteNumberValue(numero);
        else
            writer.WriteNullValue();
    }
}
