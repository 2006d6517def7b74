using System.Text.Json.Serialization;

namespace BalancaAutomatica.Integracoes.Menew.Requisicoes;

/// <summary>Parâmetros da chamada de login.</summary>
internal sealed record ParametrosLogin(
    [property: JsonPropertyName("login")] string Login,
    [property: JsonPropertyName("password")] string Password,
    [property: JsonPropertyName("store")] string Store);
