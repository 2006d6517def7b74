/*
 * Tests the CEP lookup service against a local HTTP server that records requests. A valid
 * eight-digit CEP, with or without the hyphen, is fetched once and then served from a cache. Blank
 * or wrong-length input never reaches the server. Not-found answers and HTTP failures return null
 * and are not cached, and concurrent lookups of the same CEP share a single request.
 */
using BalancaAutomatica.Integracoes.Cep;
using Microsoft.Extensions.DependencyInjection;

namespace BalancaAutomatica.Testes.Integracoes;

public class CepTestes
{
    /// <summary>
    /// Sample JSON answer, which is also expected back verbatim as the last field of RespostaCep.
    /// </summary>
    private const string Se = """{"cep":"01001-000","logradouro":"Praça da Sé","bairro":"Sé","localidade":"São Paulo","uf":"SP"}""";

    [Fact]
    public async Task ConsultaOCepEGuardaEmCache()
    {
        using var servidor = new ServidorTeste((_, _) => Task.FromResult((200, Se)));
        using var servicos = servidor.Servicos();
        var cep = servicos.GetRequiredService<IServicoCep>();

        var endereco = await cep.ConsultarCepAsync("01001-000");
        // The same CEP without the hyphen hits the cache and returns the same instance, and the
        // single request path holds only the digits.
        var deNovo = await cep.ConsultarCepAsync("01001000");

        Assert.Equal(new RespostaCep("01001000", "Praça da Sé", "Sé", "São Paulo", "SP", Se), endereco);
        Assert.Same(endereco, deNovo);
        Assert.Equal("/ws/01001000/json/", Assert.Single(servidor.Pedidos).Caminho);
    }

    /// <summary>
    /// The cases are empty, blank, four digits plus three, and five plus four, so any input that is
    /// not eight digits is refused before a request is made.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("  ")]
    [InlineData("0100-100")]
    [InlineData("01001-0001")]
    public async Task CepEmBrancoCurtoOuLongoNaoConsulta(string valor)
    {
        using var servidor = new ServidorTeste((_, _) => Task.FromResult((200, Se)));
        using var servicos = servidor.Servicos();

        Assert.Null(await servicos.GetRequiredService<IServicoCep>().ConsultarCepAsync(valor));
        Assert.Empty(servidor.Pedidos);
    }

    [Theory]
    [InlineData(200, """{"erro": "true"}""")]
    [InlineData(200, """{"erro": true}""")]
    [InlineData(503, "indisponível")]
    [InlineData(403, "")]
    public async Task CepDesconhecidoOuServicoEmFalhaDaNuloENaoFicaEmCache(int status, string corpo)
    {
        using var servidor = new ServidorTeste((_, _) => Task.FromResult((status, corpo)));
        using var servicos = servidor.Servicos();
        var cep = servicos.GetRequiredService<IServicoCep>();

        Assert.Null(await cep.ConsultarCepAsync("99999-999"));
        // However many requests the first failed lookup made, the second makes as many again,
        // which shows the failure was not cached.
        var pedidos = servidor.Pedidos.Count;
        Assert.Null(await cep.ConsultarCepAsync("99999-999"));
        Assert.Equal(2 * pedidos, servidor.Pedidos.Count);
    }

    [Fact]
    public async Task ConsultasSimultaneasDoMesmoCepFazemUmPedido()
    {
        var liberar = new TaskCompletionSource();
        // The handler waits on liberar, so all five lookups are in flight before any answer
        // exists.
        using var servidor = new ServidorTeste(async (_, _) => { await liberar.Task; return (200, Se); });
        using var servicos = servidor.Servicos();
        var cep = servicos.GetRequiredService<IServicoCep>();

        var consultas = Enumerable.Range(0, 5).Select(_ => cep.ConsultarCepAsync("01001-000")).ToList();
        liberar.SetResult();
        var respostas = await Task.WhenAll(consultas);

        Assert.All(respostas, r => Assert.Equal("Sé", r!.Bairro));
        Assert.Single(servidor.Pedidos);
    }
}
