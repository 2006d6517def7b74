/*
 * Deserialization target for a CEP lookup JSON response, with each property bound to its lowercase
 * JSON field name.
 */
using BalancaAutomatica.Integracoes.Json;
using System.Text.Json.Serialization;

namespace BalancaAutomatica.Integracoes.Cep;

internal sealed class RespostaViaCep
{
    /// <summary>
    /// Properties start as empty strings, so a field missing from the JSON still yields a non-null
    /// value.
    /// </summary>
    [JsonPropertyName("cep")]
    [JsonConverter(typeof(ConversorTextoOuVazio))]
    public string Cep { get; init; } = string.Empty;

    [JsonPropertyName("logradouro")]
    [JsonConverter(typeof(ConversorTextoOuVazio))]
    public string Logradouro { get; init; } = string.Empty;

    [JsonPropertyName("bairro")]
    [JsonConverter(typeof(ConversorTextoOuVazio))]
    public string Bairro { get; init; } = string.Empty;

    /// <summary>
    /// The JSON field "localidade" fills the city property.
    /// </summary>
    [JsonPropertyName("localidade")]
    [JsonConverter(typeof(ConversorTextoOuVazio))]
    public string Localidade { get; init; } = string.Empty;

    [JsonPropertyName("uf")]
    [JsonConverter(typeof(ConversorTextoOuVazio))]
    public string Uf { get; init; } = string.Empty;

    /// <summary>
    /// Defaults to false when the response has no "erro" field.
    /// </summary>
    [JsonPropertyName("erro")]
    [JsonConverter(typeof(ConversorErroViaCep))]
    public bool Erro { get; init; }
}
