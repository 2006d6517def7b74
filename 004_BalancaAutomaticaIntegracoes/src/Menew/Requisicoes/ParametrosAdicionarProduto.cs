using System.Text.Json.Serialization;

namespace BalancaAutomatica.Integracoes.Menew.Requisicoes;

/// <summary>Parâmetros da chamada que adiciona um produto a uma comanda, autorizada pelo token.</summary>
internal sealed record ParametrosAdicionarProduto(
    [property: JsonPropertyName("token")] string Token,
    [property: JsonPropertyName("store")] string Store,
    [property: JsonPropertyName("comanda")] int Comanda,
    [property: JsonPropertyName("produto")] int Produto,
    [property: JsonPropertyName("quantidade")] decimal Quantidade,
    [property: JsonPropertyName("valorUnitario")] decimal ValorUnitario);
