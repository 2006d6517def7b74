/*
 * Tests reading and communication testing for a BalancaSerial built over a port factory, for the
 * factory's virtual scale and for the fixed-list virtual scale. CriarSimulada wires a
 * BalancaSerial to a factory that creates a fresh simulator every time the port is opened, all on
 * one simulated clock. It returns the list of created simulators, so tests can see when a port was
 * closed and reopened. TestarAsync is expected to turn failures into a result carrying a message
 * rather than throwing.
 */
using System.IO.Ports;
using BalancaAutomatica.Balanca;
using BalancaAutomatica.Balanca.Serial;
using BalancaAutomatica.Balanca.Simulacao;

namespace BalancaAutomatica.Testes.Balanca;

public class LeituraBalancaTestes
{
    /// <summary>Balança serial sobre o simulador, num relógio que avança sozinho.</summary>
    internal static (BalancaSerial Balanca, List<SimuladorToledoPrix3> Portas) CriarSimulada(
        decimal pesoKg, Func<int, TimeSpan, FalhaResposta>? falhas = null)
    {
        // A single clock is shared by every simulator the factory creates, so a reopened port sees
        // the same time.
        var relogio = new RelogioSimulado();
        var portas = new List<SimuladorToledoPrix3>();
        var balanca = new BalancaSerial(
            ProtocolosBalanca.Obter(ProtocolosBalanca.IdPadrao), ConfiguracaoSerial.Padrao("COM3"),
            null, false, null,
            () =>
            {
                // Each open creates a new simulator with its own one-minute stable script at the
                // requested weight, carrying the optional failure function.
                var porta = new SimuladorToledoPrix3(new RoteiroPrato().Estavel(pesoKg, TimeSpan.FromMinutes(1)), relogio)
                {
                    Falhas = falhas
                };
                // Simulators are recorded in opening order. portas[0] is the first port opened,
                // and the count shows how many times the scale opened a port.
                portas.Add(porta);
                return porta;
            },
            relogio);
        return (balanca, portas);
    }

    [Fact]
    public async Task FabricaComBalancaVirtualLeOSimuladorToledoPrix3()
    {
        await using var balanca = new FabricaBalanca().Criar("toledo-prix-3", ConfiguracaoSerial.Padrao("COM3"), usarBalancaVirtual: true);

        var leitura = await balanca.LerAsync();

        Assert.Equal("toledo-prix-3", balanca.Protocolo.Id);
        Assert.NotNull(leitura);
        // The virtual scale is expected to answer with a stable 0.425 kg frame.
        Assert.Equal(0.425m, leitura.PesoBrutoKg);
        Assert.False(leitura.Instavel);
        // TextoBruto keeps the raw frame with its control characters, unlike the bracketed
        // readable form used in other results.
        Assert.Equal("\u000200425\u0003", leitura.TextoBruto);
    }

    [Fact]
    public async Task BalancaVirtualComPesosRepeteALista()
    {
        await using var balanca = new BalancaVirtual([1m, -2m]);

        var pesos = new List<decimal>();
        // Three reads over a two-item list wrap around to the first weight.
        for (var i = 0; i < 3; i++) pesos.Add((await balanca.LerAsync())!.PesoBrutoKg);

        Assert.Equal([1m, -2m, 1m], pesos);
        // The fourth reading, the one made inside TestarAsync, gets -2 and is flagged negative.
        Assert.True((await balanca.TestarAsync()).Leitura!.Negativo);
        // An empty list is rejected at construction.
        Assert.Throws<ArgumentException>(() => new BalancaVirtual([]));
    }

    [Fact]
    public void ProtocoloDesconhecidoLancaArgumentException()
    {
        Assert.Throws<ArgumentException>(() =>
            new FabricaBalanca().Criar("nao-existe", ConfiguracaoSerial.Padrao("COM3"), usarBalancaVirtual: true));
    }

    [Fact]
    public async Task TesteDeComunicacaoTrazLeituraEBytes()
    {
        var (balanca, _) = CriarSimulada(1.25m);
        await using var _b = balanca;

        var resultado = await balanca.TestarAsync();

        Assert.True(resultado.Sucesso);
        Assert.Equal(1.25m, resultado.Leitura!.PesoBrutoKg);
        Assert.Equal("<STX>01250<ETX>", resultado.TextoLegivel);
        // The hex form holds the same seven bytes as the readable text: STX, the five ASCII
        // digits, then ETX.
        Assert.Equal("02 30 31 32 35 30 03", resultado.BytesHex);
        Assert.Null(resultado.Erro);
        // The simulated clock advances on its own, so even a simulated exchange has a positive
        // duration.
        Assert.True(resultado.Duracao > TimeSpan.Zero);
    }

    [Fact]
    public async Task ConfiguracaoInvalidaVoltaComoFalhaComAsMensagens()
    {
        // The static test validates the configuration before any exchange. A blank port, baud rate
        // 0, 9 data bits and StopBits.None are all reported together in one message, and no bytes
        // are exchanged.
        var resultado = await BalancaSerial.TestarConfiguracaoAsync(
            ProtocolosBalanca.Obter(ProtocolosBalanca.IdPadrao),
            new ConfiguracaoSerial(" ", 0, Parity.None, 9, StopBits.None));

        Assert.False(resultado.Sucesso);
        Assert.Contains("Informe a porta serial.", resultado.Erro);
        Assert.Contains("baud rate", resultado.Erro);
        Assert.Contains("Data bits", resultado.Erro);
        Assert.Contains("Stop bits", resultado.Erro);
        Assert.Empty(resultado.BytesBrutos);
    }

    [Fact]
    public async Task BalancaMudaERespostaRecusadaTemMensagensProprias()
    {
        // The two scales differ only in the injected failure: one never answers, and the other
        // corrupts a byte of each answer.
        var (muda, _) = CriarSimulada(1m, (_, _) => FalhaResposta.SemResposta);
        var (corrompida, _) = CriarSimulada(1m, (_, _) => FalhaResposta.ByteCorrompido);
        await using var _m = muda;
        await using var _c = corrompida;

        var semResposta = await muda.TestarAsync();
        var recusada = await corrompida.TestarAsync();

        Assert.Equal("A balança não respondeu.", semResposta.Erro);
        Assert.Empty(semResposta.BytesBrutos);
        // A missing answer leaves no bytes. A rejected answer still returns its readable text,
        // here with a digit turned into p, so the bad frame can be shown.
        Assert.Equal("A resposta da balança não é válida para o modelo configurado.", recusada.Erro);
        Assert.Equal("<STX>01p00<ETX>", recusada.TextoLegivel);
    }

    [Fact]
    public async Task FalhaFechaAPortaEAProximaLeituraReabre()
    {
        var pedidos = 0;
        // pedidos++ == 0 is true only on the first request, which throws an IOException. Later
        // requests answer normally.
        var (balanca, portas) = CriarSimulada(2m, (_, _) => pedidos++ == 0 ? throw new IOException("cabo solto") : FalhaResposta.Nenhuma);
        await using var _b = balanca;

        var falha = await balanca.TestarAsync();
        var leitura = await balanca.LerAsync();

        Assert.Equal("Falha de comunicação: cabo solto", falha.Erro);
        // The failure closed the first simulated port, and LerAsync then opened a second port
        // instead of reusing the first.
        Assert.False(portas[0].EstaAberta);
        Assert.Equal(2, portas.Count);
        Assert.Equal(2m, leitura!.PesoBrutoKg);
    }

    [Fact]
    public async Task AberturaQueFalhaDizAPorta()
    {
        var relogio = new RelogioSimulado();
        // Here the port factory throws on open.
        await using var balanca = new BalancaSerial(
            ProtocolosBalanca.Obter(ProtocolosBalanca.IdPadrao), ConfiguracaoSerial.Padrao("COM7"),
            null, false, null, () => throw new UnauthorizedAccessException("negado"), relogio);

        var resultado = await balanca.TestarAsync();

        // The message must name the port from the configuration and include the exception text.
        Assert.Equal("Não foi possível abrir a porta COM7: negado", resultado.Erro);
    }
}
