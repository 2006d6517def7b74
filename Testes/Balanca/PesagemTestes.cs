/*
 * Tests MaquinaEstadoPesagem, which turns a stream of scale readings into weighing events and a
 * status of waiting, stabilizing or stabilized. A null stands for a missing reading. Each
 * Processar call returns the events for one reading, so the order in which readings are fed
 * defines the sequence. The options set how many readings are required, and they come either from
 * a protocol through OpcoesPesagem.Para or are built directly.
 */
using BalancaAutomatica.Balanca;
using BalancaAutomatica.Balanca.Pesagem;

namespace BalancaAutomatica.Testes.Balanca;

public class PesagemTestes
{
    /// <summary>
    /// Builds a reading whose negative flag follows the sign of the weight and whose raw text is
    /// empty.
    /// </summary>
    private static LeituraBalanca Leitura(decimal kg, bool instavel = false) => new(kg, instavel, kg < 0, "");

    /// <summary>
    /// Feeds the readings in order and flattens all events, for tests that only check the end
    /// result.
    /// </summary>
    private static List<EventoPesagem> Processar(MaquinaEstadoPesagem maquina, params LeituraBalanca?[] leituras)
        => leituras.SelectMany(maquina.Processar).ToList();

    [Fact]
    public void LeiturasViramEventosDePesagem()
    {
        // A tare of 0.1 kg is subtracted from every gross reading before events are raised.
        var maquina = new MaquinaEstadoPesagem(OpcoesPesagem.Para(ProtocolosBalanca.Obter("toledo-prix-3"), 3, 0.05m)) { TaraKg = 0.1m };

        Assert.Empty(maquina.Processar(Leitura(0)));
        // 0.5 gross minus 0.1 tare gives 0.4. This first non-zero weight both reports the weight
        // and starts a weighing.
        Assert.Equal([new PesoAferido(0.4m), new PesagemIniciada(0.4m)], maquina.Processar(Leitura(0.5m)));
        Assert.Equal(StatusPesagem.Estabilizando, maquina.Status);
        Assert.Equal([new PesoAferido(0.404m)], maquina.Processar(Leitura(0.504m)));
        // This is the third close reading in a row, after 0.4 and 0.404, so it meets the three
        // required and stabilizes at its own value, 0.402.
        Assert.Equal([new PesoAferido(0.402m), new PesoEstabilizado(0.402m)], maquina.Processar(Leitura(0.502m)));
        Assert.Equal(StatusPesagem.Estabilizado, maquina.Status);
        // Once stabilized, 0.503 gross (0.403 net) raises nothing.
        Assert.Empty(maquina.Processar(Leitura(0.503m)));
        // 0.04 minus the 0.1 tare is negative and is reported as 0, which zeroes the weighing and
        // returns the machine to waiting.
        Assert.Equal([new PesoAferido(0), new PesoZerado()], maquina.Processar(Leitura(0.04m)));
        Assert.Equal(StatusPesagem.Aguardando, maquina.Status);
    }

    [Fact]
    public void PesoLiquidoRespeitaTaraEPesoMinimo()
    {
        var maquina = new MaquinaEstadoPesagem(new OpcoesPesagem(2, 0.05m)) { TaraKg = 0.3m };

        // With a tare of 0.3, both 0.04 and 0.2 gross net at or below zero and give 0, while 1.2
        // gross gives 0.9.
        Assert.Equal(0m, maquina.CalcularPesoLiquido(0.04m));
        Assert.Equal(0m, maquina.CalcularPesoLiquido(0.2m));
        Assert.Equal(0.9m, maquina.CalcularPesoLiquido(1.2m));
        // Requiring zero readings is rejected.
        Assert.Throws<ArgumentOutOfRangeException>(() => new MaquinaEstadoPesagem(new OpcoesPesagem(0, 0)));
    }

    [Fact]
    public void ForaDaToleranciaRecomecaAContagem()
    {
        var maquina = new MaquinaEstadoPesagem(new OpcoesPesagem(2, 0));

        // Two readings are required. 1.01 after 1 restarts the count, and 1.012 is the second
        // reading close to 1.01, so stabilization happens once, at 1.012.
        var eventos = Processar(maquina, Leitura(0), Leitura(1m), Leitura(1.01m), Leitura(1.012m));

        Assert.Equal(new PesoEstabilizado(1.012m), eventos[^1]);
        Assert.Single(eventos.OfType<PesoEstabilizado>());
    }

    [Fact]
    public void PratoVazioNuncaEstabilizaMesmoComUmaLeituraExigida()
    {
        var maquina = new MaquinaEstadoPesagem(new OpcoesPesagem(1, 0));

        // A zero gross weight is reported once and never stabilizes, even though one reading would
        // otherwise be enough.
        Assert.Equal([new PesoAferido(0)], maquina.Processar(Leitura(0)).Concat(maquina.Processar(Leitura(0))));
        Assert.False(maquina.Estabilizado);
    }

    [Fact]
    public void SobrecargaPesoDesconhecidoEFaltaDeLeituraQuebramASequencia()
    {
        var maquina = new MaquinaEstadoPesagem(new OpcoesPesagem(2, 0));
        // This starts a weighing at 1 kg before the readings that break the sequence.
        Processar(maquina, Leitura(0), Leitura(1m));

        // Overload and unstable readings raise no events.
        Assert.Empty(maquina.Processar(new LeituraBalanca(0, false, false, "") { Sobrecarga = true }));
        Assert.Empty(maquina.Processar(Leitura(0, instavel: true)));
        // Back at 1 kg the weight is reported again, but the count restarted, so it is not yet
        // stabilized and the reference stays at 1 kg.
        Assert.Equal([new PesoAferido(1m)], maquina.Processar(Leitura(1m)));
        Assert.False(maquina.Estabilizado);
        Assert.Equal(1m, maquina.PesoReferenciaKg);

        // A null reading clears the reference weight, and the next 1 kg reading raises nothing.
        Assert.Empty(maquina.Processar(null));
        Assert.Null(maquina.PesoReferenciaKg);
        Assert.Empty(maquina.Processar(Leitura(1m)));
    }

    [Fact]
    public void InstavelDepoisDeEstavelSegueORegraDoProtocolo()
    {
        var comum = new MaquinaEstadoPesagem(OpcoesPesagem.Para(ProtocolosBalanca.Obter("toledo-prix-3"), 2, 0));
        var acqua = new MaquinaEstadoPesagem(OpcoesPesagem.Para(ProtocolosBalanca.Obter("upx-acqua-15"), 2, 0));
        Processar(comum, Leitura(0), Leitura(1m), Leitura(1m));
        Processar(acqua, Leitura(0), Leitura(1m), Leitura(1m));

        // With this protocol, an unstable reading after stabilization starts a new weighing at 1.5
        // and drops the reference.
        Assert.Equal([new PesagemIniciada(1.5m)], comum.Processar(Leitura(1.5m, instavel: true)));
        Assert.Equal(StatusPesagem.Estabilizando, comum.Status);
        Assert.Null(comum.PesoReferenciaKg);
        // With the other protocol, the same unstable reading is ignored and the weighing stays
        // stabilized.
        Assert.Empty(acqua.Processar(Leitura(1.5m, instavel: true)));
        Assert.True(acqua.Estabilizado);

        // Reiniciar brings the machine back to waiting from stabilized.
        acqua.Reiniciar();
        Assert.Equal(StatusPesagem.Aguardando, acqua.Status);
    }
}
