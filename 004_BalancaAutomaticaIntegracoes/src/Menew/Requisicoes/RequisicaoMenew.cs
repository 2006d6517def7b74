/*
 * Generic JSON-RPC request envelope whose JsonPropertyName attributes give the lowercase wire
 * names jsonrpc, method, params and id.
 */
using System.Text.Json.Serialization;

namespace BalancaAutomatica.Integracoes.Menew.Requisicoes;

internal sealed record RequisicaoMenew<TParametros, TId>(
    [property: JsonPropertyName("jsonrpc")] string Jsonrpc,
    [property: JsonPropertyName("method")] string Method,
    [property: JsonPropertyName("params")] TParametros Params,
    [property: JsonPropertyName("id")] TId Id);
