/*
 * Runs a loopback HTTP server for integration tests that records each request's path and JSON body
 * and replies with the status and body from the test's callback. Servicos builds a container whose
 * integrations point at this server, and Dispose stops the accept loop.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using BalancaAutomatica.Integracoes;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http.Resilience;

namespace BalancaAutomatica.Testes.Integracoes;

/// <summary>
/// Servidor HTTP do próprio teste em 127.0.0.1: cada pedido passa pela resposta que o teste dá,
/// e os pedidos recebidos ficam guardados.
/// </summary>
public sealed class ServidorTeste : IDisposable
{
    private readonly HttpListener _ouvinte = new();
    private readonly Func<string, JsonElement?, Task<(int Status, string Corpo)>> _responder;

    public ServidorTeste(Func<string, JsonElement?, Task<(int Status, string Corpo)>> responder)
    {
        _responder = responder;
        // Binding to port 0 lets the OS pick a free port, and this listener is released before
        // HttpListener claims the same port.
        using (var livre = new TcpListener(IPAddress.Loopback, 0))
        {
            livre.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)livre.LocalEndpoint).Port}/";
        }

        _ouvinte.Prefixes.Add(Url);
        _ouvinte.Start();
        // The accept loop runs in the background, so the constructor returns at once.
        _ = AtenderAsync();
    }

    public string Url { get; }

    /// <summary>Caminho e corpo JSON (quando houver) de cada pedido, na ordem de chegada.</summary>
    public List<(string Caminho, JsonElement? Corpo)> Pedidos { get; } = [];

    /// <summary>Cliente pronto como um programa o junta, com as tentativas da resiliência sem espera.</summary>
    public ServiceProvider Servicos(Action<OpcoesIntegracoes>? configurar = null, TimeProvider? relogio = null)
    {
        var servicos = new ServiceCollection().AddLogging();
        if (relogio is not null) servicos.AddSingleton(relogio);
        servicos.AddIntegracoes(o =>
        {
            // Both base URLs share this server, so the responder tells calls apart by path;
            // configurar runs afterwards and can override them.
            o.MenewUrl = o.ViaCepUrl = Url;
            configurar?.Invoke(o);
        });
        // With zero retry delay, retried calls finish without waiting.
        servicos.ConfigureAll<HttpStandardResilienceOptions>(o => o.Retry.Delay = TimeSpan.Zero);
        return servicos.BuildServiceProvider();
    }

    private async Task AtenderAsync()
    {
        while (_ouvinte.IsListening)
        {
            HttpListenerContext contexto;
            // After Dispose closes the listener, this await throws, and returning ends the loop.
            try { contexto = await _ouvinte.GetContextAsync(); }
            catch (Exception) { return; }

            // Each request gets its own task so a slow responder does not block accepting others,
            // which is why Pedidos is locked.
            _ = Task.Run(async () =>
            {
                using var leitor = new StreamReader(contexto.Request.InputStream);
                var texto = await leitor.ReadToEndAsync();
                // An empty body, as in a GET, is stored as null; any other body must parse as
                // JSON.
                JsonElement? corpo = texto.Length > 0 ? JsonDocument.Parse(texto).RootElement : null;
                var caminho = contexto.Request.Url!.AbsolutePath;
                lock (Pedidos) Pedidos.Add((caminho, corpo));
                var (status, resposta) = await _responder(caminho, corpo);
                contexto.Response.StatusCode = status;
                contexto.Response.ContentType = "application/json";
                var bytes = Encoding.UTF8.GetBytes(resposta);
                await contexto.Response.OutputStream.WriteAsync(bytes);
                contexto.Response.Close();
            });
        }
    }

    public void Dispose() => _ouvinte.Close();
}
