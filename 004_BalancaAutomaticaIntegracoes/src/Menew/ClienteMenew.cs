using System.Threading;
using System;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;
using BalancaAutomatica.Integracoes.Menew.Requisicoes;
using BalancaAutomatica.Integracoes.Menew.Respostas;
using System.Net.Http;
using Microsoft.Extensions.Logging;

namespace BalancaAutomatica.Integracoes.Menew;

/// <inheritdoc />
internal sealed partial class ClienteMenew : IClienteMenew
{
    private IApiMenewAutenticacao _apiAutenticacao;
    private IApiMenewLancamento _apiLancamento;
    private CacheTokenMenew _cache;
    private ILogger<ClienteMenew> _logger;

    public ClienteMenew(IApiMenewAutenticacao apiAutenticacao, IApiMenewLancamento apiLancamento, CacheTokenMenew cache,
        ILogger<ClienteMenew> logger)
    {
        _apiAutenticacao = apiAutenticacao;
        _apiLancamento = apiLancamento;
        _cache = cache;
        _logger = logger;
    }

    /// <inheritdoc />
    public Task<string> AutenticarAsync(CredenciaisMenew credenciais, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(credenciais);

        return _cache.ObterAsync(
            credenciais,
            ct => LoginAsync(credenciais, ct),
            cancellationToken);
    }

    /// <inheritdoc />
    public async Task AdicionarProdutoAsync(
        CredenciaisMenew credenciais,
        int numeroComanda,
        int codigoProduto,
        decimal quantidade,
        decimal valorUnitario,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(credenciais);

        // Goes through the token cache, so a valid cached token skips the login request; a login
        // failure surfaces here before anything is sent to the order tab.
        string autorizacao = await AutenticarAsync(credenciais, cancellationToken).ConfigureAwait(false);
        RequisicaoMenew<ParametrosAdicionarProduto, int> requisicao = RequisicoesMenew.AdicionarProduto(
            autorizacao,
            credenciais.Store,
            numeroComanda,
            codigoProduto,
            quantidade,
            valorUnitario);

        // Built once so the failure message and the rejection message name the same product and
        // tab.
        string descricao = $"produto {codigoProduto} na comanda {numeroComanda}";

        (int status, string conteudo) = await EnviarAsync(
            ct => _apiLancamento.AdicionarProdutoAsync(requisicao, ct),
            $"Erro ao adicionar o {descricao} no sistema Menew",
            cancellationToken).ConfigureAwait(false);

        // Null when the body is empty or not JSON; that case still ends in the exception below,
        // with a summary of the raw body.
        RespostaJsonRpcMenew? resposta = RespostasMenew.Analisar(conteudo);

        // Only result.cod equal to 200 counts as success, whatever the HTTP status; a 200 status
        // with another body is still a rejection.
        if (RespostasMenew.ProdutoAdicionado(resposta))
        {
            LogProdutoAdicionado(_logger, codigoProduto, numeroComanda);
            return;
        }

        // Prefers the service's own error text and falls back to a trimmed copy of the body, so
        // the message is never left without a reason.
        string? motivo = resposta is null ? null : RespostasMenew.MensagemErro(resposta);

        // Status and full body travel on the exception so callers can inspect a rejection without
        // parsing the message.
        throw new MenewException($"A Menew não aceitou o {descricao} (HTTP {status}): {motivo ?? RespostasMenew.Resumir(conteudo)}")
        {
            StatusHttp = status,
            Resposta = conteudo
        };
    }

    /// <inheritdoc />
    public void LimparCache()
    {
        // Forces the next call to log in again.
        _cache.Limpar();
    }

    /// <summary>
    /// Envia a requisição e lê o corpo da resposta, falhando para dentro do contrato de erros da
    /// biblioteca: a Menew é serviço na internet, e conexão recusada, DNS, timeout, circuito aberto
    /// ou corpo truncado não podem sair crus para o chamador.
    ///
    /// Importante para o uso em automação: depois de <see cref="MenewException" /> com timeout o
    /// resultado é incerto — a Menew pode ter processado mesmo sem resposta — e tanto a leitura do
    /// corpo quanto não-conectividade passam por aqui.
    /// </summary>
    private static async Task<(int Status, string Conteudo)> EnviarAsync(
        Func<CancellationToken, Task<HttpResponseMessage>> enviar,
        string mensagemErro,
        CancellationToken cancellationToken)
    {
        // Reading the body sits inside the try, so a connection dropped mid-read turns into
        // MenewException too, not a raw IOException.
        try
        {
            using HttpResponseMessage resposta = await enviar(cancellationToken).ConfigureAwait(false);

            string conteudo = await resposta.Content
                .ReadAsStringAsync(cancellationToken)
                .ConfigureAwait(false);

            return ((int)resposta.StatusCode, conteudo);
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            // Cancelamento proposital do chamador segue para cima como foi pedido.
            throw;
        }
        catch (Exception ex) when (ex is Refit.ApiRequestException
            or HttpRequestException
            or TaskCanceledException
            or Polly.Timeout.TimeoutRejectedException
            or Polly.CircuitBreaker.BrokenCircuitException
            or System.IO.IOException)
        {
            // Cancelamento que não partiu do chamador (ex.: timeout de infraestrutura) chega como
            // TaskCanceledException; quem decide o tipo do erro é o token da chamada.
            cancellationToken.ThrowIfCancellationRequested();

            // Refit wraps the transport failure; unwrapping lets the switch below tell a timeout
            // or open circuit from a generic communication failure.
            Exception? causa = ex is Refit.ApiRequestException { InnerException: { } interna }
                ? interna
                : ex;

            // Timeout wording warns the outcome is unknown: repeating blindly could add the same
            // weighed product twice.
            string motivo = causa switch
            {
                Polly.Timeout.TimeoutRejectedException or TaskCanceledException =>
                    $"{mensagemErro}: a Menew não respondeu a tempo. O resultado é incerto; confira na Menew antes de repetir.",
                Polly.CircuitBreaker.BrokenCircuitException =>
                    $"{mensagemErro}: muitas falhas seguidas, novas chamadas suspensas temporariamente.",
                _ =>
                    $"{mensagemErro}: falha de comunicação ({causa.Message})."
            };

            throw new MenewException(motivo, causa);
        }
    }

    [LoggerMessage(
        EventId = 58618281,
        Level = LogLevel.Information,
        Message = "Menew: produto {Codigo} adicionado na comanda {Comanda}")]
    private static partial void LogProdutoAdicionado(ILogger logger, int codigo, int comanda);

    /// <summary>
    /// Called only through the cache factory, so concurrent callers with the same credentials share
    /// its result.
    /// </summary>
    private async Task<string> LoginAsync(CredenciaisMenew credenciais, CancellationToken cancellationToken)
    {
        (int status, string conteudo) = await EnviarAsync(
            ct => _apiAutenticacao.LoginAsync(RequisicoesMenew.Login(credenciais), ct),
            "Erro ao autenticar no sistema Menew",
            cancellationToken).ConfigureAwait(false);

        // Throws MenewAutenticacaoException when the body is JSON but carries no token, and
        // MenewException when it is not JSON.
        return RespostasMenew.ExtrairToken(status, conteudo);
    }
}
