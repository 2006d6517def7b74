using Refit;

namespace BalancaAutomatica.Integracoes.Cep;

/// <summary>
/// Returns the raw response so the caller decides how to treat status codes and bodies.
/// </summary>
internal interface IApiViaCep
{
    [Get("/ws/{cep}/json/")]
    Task<HttpResponseMessage> ConsultarAsync(
        string cep,
        CancellationToken cancellationToken);
}
