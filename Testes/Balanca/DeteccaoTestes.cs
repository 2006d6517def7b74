/*
 * Tests scale detection over serial ports without hardware. A DetectorBalanca gets a delegate that
 * turns each port configuration into a simulated port or throws, and shares a simulated clock with
 * that simulator. ProcurarAsync is expected to try every listed port and keep those whose answer a
 * catalog protocol accepts. It should also turn open failures into readable per-port messages. The
 * file also checks natural ordering of port names and that registering the scale factory twice
 * leaves a single registration.
 */
using BalancaAutomatica.Balanca;
using BalancaAutomatica.Balanca.Serial;
using BalancaAutomatica.Balanca.Simulacao;
using Microsoft.Extensions.DependencyInjection;

namespace BalancaAutomatica.Testes.Balanca;

public class DeteccaoTestes
{
    [Fact]
    public async Task ProcuraEncontraABalancaSimuladaEListaAsPortasIndisponiveis()
    {
        var relogio = new RelogioSimulado();
        // The delegate picks behaviour by port name, so one search covers all three outcomes. COM3
        // answers as a scale holding 0.75 kg steady for five minutes, COM4 fails with access
        // denied, and any other port fails as missing.
        var detector = new DetectorBalanca(
            configuracao => configuracao.Porta switch
            {
                "COM3" =>
                    new SimuladorToledoPrix3(new RoteiroPrato().Estavel(0.75m, TimeSpan.FromMinutes(5)), relogio),
                "COM4" => throw new UnauthorizedAccessException(),
                _ => throw new FileNotFoundException(),
            },
            null, new OpcoesLeituraSerial { TempoMaximoLeitura = TimeSpan.FromMilliseconds(800) }, relogio);
        var progresso = new List<string>();

        // The ports are passed explicitly, and progress messages are collected into the list as
        // they are reported.
        var resultado = await detector.ProcurarAsync(["COM3", "COM4", "COM5"], new Progresso(progresso.Add));

        var encontrada = Assert.Single(resultado.Encontradas);
        Assert.Equal("COM3", encontrada.Porta);
        Assert.Equal("COM3 9600 8N1", encontrada.Configuracao.ToString());
        // More than one protocol can accept the same answer. The simulator's own protocol comes
        // first, another compatible one is also listed, and one with a different frame is left
        // out.
        Assert.Equal("toledo-prix-3", encontrada.Protocolos[0].Id);
        Assert.Contains(encontrada.Protocolos, p => p.Id == "upx-wind-c3");
        Assert.DoesNotContain(encontrada.Protocolos, p => p.Id == "magna-lpcr-20");
        // The frame's five digits carry three decimal places, so 00750 is 0.750 kg.
        Assert.Equal(0.75m, encontrada.Leitura.PesoBrutoKg);
        Assert.Equal("<STX>00750<ETX>", encontrada.Resposta);
        Assert.Equal(["COM3", "COM4", "COM5"], resultado.PortasTestadas);
        // An UnauthorizedAccessException is reported as a port in use and a FileNotFoundException
        // as a port that does not exist, in the order the ports were given.
        Assert.Equal(2, resultado.PortasIndisponiveis.Count);
        Assert.StartsWith("COM4: em uso por outro programa", resultado.PortasIndisponiveis[0]);
        Assert.StartsWith("COM5: não existe neste computador", resultado.PortasIndisponiveis[1]);
        Assert.Contains("Testando COM3 a 9600 bps (8N1)...", progresso);
    }

    [Fact]
    public async Task PortaQueSoDevolveRuidoNaoEhBalanca()
    {
        var relogio = new RelogioSimulado();
        // With the computer-side rate set to 4800, the simulator answers with noise that no
        // protocol accepts.
        var detector = new DetectorBalanca(
            _ => new SimuladorToledoPrix3(new RoteiroPrato().Estavel(1m, TimeSpan.FromMinutes(30)), relogio) { BaudRateComputador = 4800 },
            null, new OpcoesLeituraSerial { TempoMaximoLeitura = TimeSpan.FromMilliseconds(300) }, relogio);

        var resultado = await detector.ProcurarAsync(["COM1"]);

        // Noise counts as neither a found scale nor an unavailable port, because the port opened
        // and simply did not answer as a scale.
        Assert.Empty(resultado.Encontradas);
        Assert.Empty(resultado.PortasIndisponiveis);
    }

    [Fact]
    public void PortasOrdenadasNaturalmente()
    {
        string[] portas = ["COM10", "com2", "COM3", "USB", "COM1"];

        // Numbers inside names compare by value and letters ignore case. So COM10 sorts after
        // COM3, com2 falls between COM1 and COM3, and the name without digits comes last here.
        Assert.Equal(["COM1", "com2", "COM3", "COM10", "USB"], portas.Order(ComparadorNatural.Instancia));
        // This runs against the machine's real ports. Whatever is listed, possibly nothing, must
        // contain no blank names.
        Assert.All(PortasSeriais.Disponiveis(), p => Assert.False(string.IsNullOrWhiteSpace(p)));
    }

    [Fact]
    public void AddBalancaRegistraUmaFabricaEMantemAPrimeira()
    {
        var services = new ServiceCollection();
        services.AddBalanca(new OpcoesLeituraSerial { TamanhoMaximoResposta = 10 });
        // The second call, without options, must not add another IFabricaBalanca registration, and
        // the one that remains resolves to a FabricaBalanca.
        services.AddBalanca();

        Assert.Single(services, s => s.ServiceType == typeof(IFabricaBalanca));
        using var provider = services.BuildServiceProvider();
        Assert.IsType<FabricaBalanca>(provider.GetRequiredService<IFabricaBalanca>());
    }

    /// <summary>
    /// Each report goes straight to the callback on the reporting thread, so every message is
    /// already in the list when ProcurarAsync returns. Progress&lt;T&gt; would instead post it
    /// through the captured synchronization context or the thread pool.
    /// </summary>
    private sealed class Progresso(Action<string> relatar) : IProgress<string>
    {
        public void Report(string value) => relatar(value);
    }
}
