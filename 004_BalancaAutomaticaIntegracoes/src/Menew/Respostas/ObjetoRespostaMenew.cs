using BalancaAutomatica.Integracoes.Json;
using System.Text.Json.Serialization;

namespace BalancaAutomatica.Integracoes.Menew.Respostas;

/// <summary>
/// Shared shape for the object form of result and error.
/// </summary>
internal sealed class ObjetoRespostaMenew
{
    /// <summary>
    /// Código informado na resposta (ex.: 200). Chega como texto (<c>"cod": "200"</c>) ou como
    /// número JSON — as duas formas precisam ler igual.
    /// </summary>
    [JsonPropertyName("cod")]
    [JsonConverter(typeof(ConversorCodigoMenew))]
    public decimal? Cod { get; init; }

    /// <summary>
    /// Texto em erros de negócio ou validação, null quando a chamada foi atendida.
    /// Vai por <see cref="ConversorTextoOuNulo" /> para que um tipo inesperado no campo não
    /// rejeite o corpo inteiro.
    /// </summary>
    [JsonPropertyName("message")]
    [JsonConverter(typeof(ConversorTextoOuNulo))]
    public string? Message { get; init; }
}
