/*
 * Tests the Menew client against a local JSON-RPC 2.0 server. A login returns a token that is
 * cached per set of credentials for a configurable time and reused by product submissions. Refused
 * logins, refused products, timeouts and connection failures become MenewException or
 * MenewAutenticacaoException, carrying the HTTP status and raw body when there is one. Invalid
 * options fail on first read, and a settable TimeProvider lets token expiry be tested without
 * waiting.
 */
using System.Text.Json;
using BalancaAutomatica.Integracoes;
using BalancaAutomatica.Integracoes.Menew;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace BalancaAutomatica.Testes.Integracoes;

public class MenewTestes
{
    private static readonly CredenciaisMenew Credenciais = new("caixa", "segredo", "loja-1");

    /// <summary>Login devolve token-1, token-2...; adicionar produto aceita o que <paramref name="produto"/> disser.</summary>
    private static ServidorTeste Menew(Func<JsonElement, Task<(int, string)>>? produto = null)
    {
        // The counter is shared by every request to one server, so each successful login returns
        // the next number. Interlocked keeps the count right if logins overlap.
        var logins = 0;
        // Requests are dispatched on the JSON-RPC method. A login with the right password
        // succeeds, any other login gets an error string inside a 200 reply, and every other
        // method goes to produto or to a default success result.
        return new ServidorTeste((_, corpo) => corpo!.Value.GetProperty("method").GetString() switch
        {
            "login" when corpo.Value.GetProperty("params").GetProperty("password").GetString() == "segredo" =>
                Task.FromResult((200, $$"""{"jsonrpc":"2.0","result":"token-{{Interlocked.Increment(ref logins)}}","id":"login"}""")),
            "login" => Task.FromResult((200, """{"jsonrpc":"2.0","error":"Login ou senha inválidos.","id":"login"}""")),
            _ => produto?.Invoke(corpo.Value.GetProperty("params")) ?? Task.FromResult((200, """{"jsonrpc":"2.0","result":{"cod":"200"},"id":1}""")),
        });
    }

    private static int Logins(ServidorTeste servidor)
        => servidor.Pedidos.Count(p => p.Corpo!.Value.GetProperty("method").GetString() == "login");

    /// <summary>
    /// A fixed clock that the test advances by hand; only GetUtcNow is overridden.
    /// </summary>
    private sealed class Relogio : TimeProvider
    {
        public DateTimeOffset Agora { get; set; } = new(2026, 10, 7, 10, 0, 0, TimeSpan.Zero);
        public override DateTimeOffset GetUtcNow() => Agora;
    }

    [Fact]
    public async Task AutenticaUmaVezEEnviaOProduto()
    {
        using var servidor = Menew();
        using var servicos = servidor.Servicos();
        var menew = servicos.GetRequiredService<IClienteMenew>();

        // One login serves both calls, because the product submission reuses the cached token.
        Assert.Equal("token-1", await menew.AutenticarAsync(Credenciais));
        await menew.AdicionarProdutoAsync(Credenciais, 57, 11, 0.452m, 39.90m);

        Assert.Equal(1, Logins(servidor));
        // The last request is the product submission, whose params carry the token, store,
        // comanda, product, quantity and unit value.
        var envio = servidor.Pedidos[^1].Corpo!.Value;
        Assert.Equal("2.0", envio.GetProperty("jsonrpc").GetString());
        Assert.Equal("adicionarProduto", envio.GetProperty("method").GetString());
        var parametros = envio.GetProperty("params");
        Assert.Equal("token-1", parametros.GetProperty("token").GetString());
        Assert.Equal("loja-1", parametros.GetProperty("store").GetString());
        Assert.Equal((57, 11), (parametros.GetProperty("comanda").GetInt32(), parametros.GetProperty("produto").GetInt32()));
        Assert.Equal((0.452m, 39.90m), (parametros.GetProperty("quantidade").GetDecimal(), parametros.GetProperty("valorUnitario").GetDecimal()));
        var login = servidor.Pedidos[0].Corpo!.Value.GetProperty("params");
        Assert.Equal(("caixa", "segredo", "loja-1"), (login.GetProperty("login").GetString(), login.GetProperty("password").GetString(), login.GetProperty("store").GetString()));
    }

    [Fact]
    public async Task TokenValeAteVencerOuMudaremAsCredenciaisOuLimparOCache()
    {
        var relogio = new Relogio();
        using var servidor = Menew();
        // Sets a token lifetime of 30 minutes, measured on the controllable clock.
        using var servicos = servidor.Servicos(o => o.ValidadeTokenMenew = TimeSpan.FromMinutes(30), relogio);
        var menew = servicos.GetRequiredService<IClienteMenew>();

        Assert.Equal("token-1", await menew.AutenticarAsync(Credenciais));
        // At exactly 30 minutes the token is still valid, even through another resolution of
        // IClienteMenew, so the cache is not tied to one instance. One second later, a new login
        // yields token-2.
        relogio.Agora += TimeSpan.FromMinutes(30);
        Assert.Equal("token-1", await servicos.GetRequiredService<IClienteMenew>().AutenticarAsync(Credenciais));
        relogio.Agora += TimeSpan.FromSeconds(1);
        Assert.Equal("token-2", await menew.AutenticarAsync(Credenciais));
        // Changed credentials force a new login, and LimparCache drops even the token just
        // obtained for them.
        Assert.Equal("token-3", await menew.AutenticarAsync(Credenciais with { Login = "outro" }));
        menew.LimparCache();
        Assert.Equal("token-4", await menew.AutenticarAsync(Credenciais with { Login = "outro" }));
    }

    [Fact]
    public async Task LoginRecusadoLancaMenewAutenticacaoException()
    {
        using var servidor = Menew();
        using var servicos = servidor.Servicos();

        var erro = await Assert.ThrowsAsync<MenewAutenticacaoException>(() =>
            servicos.GetRequiredService<IClienteMenew>().AdicionarProdutoAsync(Credenciais with { Senha = "errada" }, 1, 2, 1m, 1m));

        // The JSON-RPC error text is appended to the message. StatusHttp is 200 because the
        // refusal came inside a successful HTTP reply, and the single request shows no product was
        // sent after the failed login.
        Assert.Equal("A Menew recusou a autenticação: Login ou senha inválidos.", erro.Message);
        Assert.Equal(200, erro.StatusHttp);
        Assert.Single(servidor.Pedidos);
    }

    [Fact]
    public async Task ProdutoRecusadoLevaStatusECorpo()
    {
        // Here the error is an object, and its message field is what appears in the exception
        // message.
        const string Recusa = """{"jsonrpc":"2.0","error":{"message":"Comanda fechada.","cod":"409"},"id":57}""";
        using var servidor = Menew(_ => Task.FromResult((409, Recusa)));
        using var servicos = servidor.Servicos();

        var erro = await Assert.ThrowsAsync<MenewException>(() =>
            servicos.GetRequiredService<IClienteMenew>().AdicionarProdutoAsync(Credenciais, 57, 11, 1m, 2m));

        Assert.Equal("A Menew não aceitou o produto 11 na comanda 57 (HTTP 409): Comanda fechada.", erro.Message);
        // Resposta keeps the raw response body unchanged.
        Assert.Equal((409, Recusa), (erro.StatusHttp, erro.Resposta));
    }

    [Fact]
    public async Task FalhaDeTransporteViraMenewExceptionSemStatus()
    {
        // Replies take 2 s while the timeout is 200 ms, so the submission times out.
        using var servidor = Menew(async _ => { await Task.Delay(2000); return (200, "{}"); });
        using var servicos = servidor.Servicos(o => o.TimeoutLancamentoMenew = TimeSpan.FromMilliseconds(200));
        // Disposing this server before use leaves its client pointing at an address where the
        // request cannot get through, which produces a communication failure.
        using var semServidor = new ServidorTeste((_, _) => Task.FromResult((200, "")));
        semServidor.Dispose();
        using var servicosSemServidor = semServidor.Servicos();

        var timeout = await Assert.ThrowsAsync<MenewException>(() =>
            servicos.GetRequiredService<IClienteMenew>().AdicionarProdutoAsync(Credenciais, 57, 11, 1m, 2m));
        var conexao = await Assert.ThrowsAsync<MenewException>(() =>
            servicosSemServidor.GetRequiredService<IClienteMenew>().AutenticarAsync(Credenciais));

        Assert.Contains("não respondeu a tempo", timeout.Message);
        // Neither transport failure carries an HTTP status or a response body.
        Assert.Null(timeout.StatusHttp);
        Assert.StartsWith("Erro ao autenticar no sistema Menew: falha de comunicação", conexao.Message);
        Assert.Null(conexao.Resposta);
    }

    [Fact]
    public void OpcoesInvalidasSaoRecusadasNaPrimeiraLeitura()
    {
        using var servidor = new ServidorTeste((_, _) => Task.FromResult((200, "")));
        // A relative MenewUrl and a zero timeout are both invalid. The first fails when the
        // options value is read, and the second when the client is resolved.
        using var relativa = servidor.Servicos(o => o.MenewUrl = "menew/api");
        using var tempo = servidor.Servicos(o => o.TimeoutLancamentoMenew = TimeSpan.Zero);

        Assert.Throws<OptionsValidationException>(() => relativa.GetRequiredService<IOptions<OpcoesIntegracoes>>().Value);
        Assert.Throws<OptionsValidationException>(() => tempo.GetRequiredService<IClienteMenew>());
    }
}
