/*
 * Refit-generated client that posts an add-product request to the base address root and returns
 * the raw response.
 */
using BalancaAutomatica.Integracoes.Menew.Requisicoes;
using Refit;

namespace BalancaAutomatica.Integracoes.Menew;

internal interface IApiMenewLancamento
{
    [Post("/")]
    Task<HttpResponseMessage> AdicionarProdutoAsync(
        [Body(buffered: true)] RequisicaoMenew<ParametrosAdicionarProduto, int> requisicao,
        CancellationToken cancellationToken);
}
