/*
 * Keeps one Menew token with the login, password and expiry it was issued for, and lets only one
 * renewal run at a time. ObterAsync checks without locking, then checks again under the semaphore
 * before calling the supplied delegate; Limpar drops the entry so the next call authenticates
 * again.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Refit;

namespace BalancaAutomatica.Integracoes.Menew;

/// <summary>Cacheia o token da Menew e limita a autenticação a uma requisição de cada vez.</summary>
internal sealed class CacheTokenMenew(TimeProvider relogio, IOptions<OpcoesIntegracoes> opcoes) : IDisposable
{
    private readonly SemaphoreSlim _trava = new(1, 1);
    private EntradaCacheTokenMenew? _entrada;

    public void Dispose() => _trava.Dispose();

    public async Task<string> ObterAsync(CredenciaisMenew credenciais, Func<CancellationToken, Task<string>> autenticar, CancellationToken cancellationToken)
    {
        var tokenAtual = TokenValido(credenciais);
        if (tokenAtual is not null) return tokenAtual;

        await _trava.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            // Another caller may have renewed the token while this one waited, so checking again
            // avoids a second authentication.
            var tokenAposTrava = TokenValido(credenciais);
            if (tokenAposTrava is not null) return tokenAposTrava;

            var token = await autenticar(cancellationToken).ConfigureAwait(false);
            // Expiry counts from when authentication finished: with the default 1.75 hours, a
            // token obtained at time T is reused until T plus 1h45m.
            var validade = relogio.GetUtcNow() + opcoes.Value.ValidadeTokenMenew;
            Volatile.Write(ref _entrada, new EntradaCacheTokenMenew(credenciais.Login, credenciais.Senha, token, validade));
            return token;
        }
        finally
        {
            _trava.Release();
        }
    }

    public void Limpar() => Volatile.Write(ref _entrada, null);

    private string? TokenValido(CredenciaisMenew credenciais)
    {
        var entrada = Volatile.Read(ref _entrada);
        // A changed login or password makes the entry unusable, so the next renewal replaces it.
        if (entrada is null || entrada.Validade < relogio.GetUtcNow() || !string.Equals(entrada.Login, credenciais.Login, StringComparison.Ordinal) || !string.Equals(entrada.Senha, credenciais.Senha, StringComparison.Ordinal))
            return null;
        return entrada.Token;
    }
}
