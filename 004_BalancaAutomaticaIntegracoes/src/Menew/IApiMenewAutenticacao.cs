/*
 * Refit-generated client for the login call, posting the request body to the base address root.
 */
using BalancaAutomatica.Integracoes.Menew.Requisicoes;
using Refit;

namespace BalancaAutomatica.Integracoes.Menew;

internal interface IApiMenewAutenticacao
{
    /// <summary>
    /// Buffered body is serialized fully before sending; the raw response is returned for the
    /// caller to inspect.
    /// </summary>
    [Post("/")]
    Task<HttpResponseMessage> LoginAsync(
        [Body(buffered: true)] RequisicaoMenew<ParametrosLogin, string> requisicao,
        CancellationToken cancellationToken);
}
