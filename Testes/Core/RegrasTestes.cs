/*
 * Tests the domain rules of the core entities in memory, with no database. It covers how a Preco
 * picks its value, code and label by weekday and time band, and which price is the default. It
 * also covers how that flag is kept on a single price and how comanda numbers are reserved. The
 * remaining tests check how a weighing total is rounded and how setup progress records stage
 * completion.
 */
using BalancaAutomatica.Core.Modulos.Comandas.Entidades;
using BalancaAutomatica.Core.Modulos.Comandas.Enums;
using BalancaAutomatica.Core.Modulos.Implantacao.Entidades;
using BalancaAutomatica.Core.Modulos.Implantacao.Enums;
using BalancaAutomatica.Core.Modulos.Pesagens.Entidades;
using BalancaAutomatica.Core.Modulos.Precos.Entidades;
using BalancaAutomatica.Core.Modulos.Precos.Enums;

namespace BalancaAutomatica.Testes.Core;

public class RegrasTestes
{
    // 2026-10-05 é uma segunda-feira; 2026-10-10, um sábado.
    private static readonly DateTime Segunda = new(2026, 10, 5);
    private static readonly DateTime Sabado = new(2026, 10, 10);

    /// <summary>
    /// A price with regular, special and single time-band values, with both time bands and codes
    /// enabled. The special values have no a-vontade code.
    /// </summary>
    private static Preco PrecoComHorario() => new()
    {
        Titulo = "Buffet",
        Comum = new ValoresPreco { Valor = 40m, ValorAVontade = 60m, Codigo = 11, CodigoAVontade = 12 },
        Especial = new ValoresPreco { Valor = 45m, ValorAVontade = 65m, Codigo = 21 },
        UtilizarPrecosPorHorario = true,
        UtilizarCodigo = true,
        Horarios =
        [
            new PrecoHorario { Inicio = new(8, 0), Fim = new(11, 0), Comum = new ValoresPreco { Valor = 30m, ValorAVontade = 50m, Codigo = 31 } },
        ],
    };

    [Fact]
    public void PrecoDoDiaEDoHorario()
    {
        var preco = PrecoComHorario();

        // Weekdays use the regular values and weekends use the special ones.
        Assert.Equal(TipoPreco.Comum, preco.TipoDoDia(DayOfWeek.Monday));
        Assert.Equal(TipoPreco.Especial, preco.TipoDoDia(DayOfWeek.Saturday));
        Assert.Equal(TipoPreco.Especial, preco.TipoDoDia(DayOfWeek.Sunday));
        // The 8:00–11:00 band gives 30 from 8:00 and still covers 11:00:45, but at 11:01 the
        // regular 40 applies.
        Assert.Equal(30m, preco.ValorVigente(Segunda.AddHours(8)));
        Assert.Equal(30m, preco.ValorVigente(Segunda.AddHours(11).AddSeconds(45)));
        Assert.Equal(40m, preco.ValorVigente(Segunda.AddHours(11).AddMinutes(1)));
        // The a-vontade value follows the same band: 50 inside it and the regular 60 at noon.
        Assert.Equal(50m, preco.ValorAVontadeVigente(Segunda.AddHours(9)));
        Assert.Equal(60m, preco.ValorAVontadeVigente(Segunda.AddHours(12)));
        // Saturday noon falls outside the band and gets the special 45.
        Assert.Equal(45m, preco.ValorVigente(Sabado.AddHours(12)));
        // Codes follow the same choice: the band's 31 at 9:00, and the regular a-vontade 12 at
        // noon.
        Assert.Equal(31, preco.CodigoVigente(Segunda.AddHours(9), aVontade: false));
        Assert.Equal(12, preco.CodigoVigente(Segunda.AddHours(12), aVontade: true));

        // With time bands off, no band is current even inside its hours, and the regular value
        // applies.
        preco.UtilizarPrecosPorHorario = false;
        Assert.Null(preco.HorarioVigente(new TimeOnly(9, 0)));
        Assert.Equal(40m, preco.ValorVigente(Segunda.AddHours(9)));

        preco.UtilizarCodigo = false;
        // With codes off, no code is returned.
        Assert.Null(preco.CodigoVigente(Segunda.AddHours(12), aVontade: false));
    }

    [Fact]
    public void DescricaoAVontade()
    {
        // Without TituloAVontade the label is the title followed by "à vontade". With it set, %T
        // is replaced by the title.
        Assert.Equal("Buffet à vontade", new Preco { Titulo = "Buffet" }.DescricaoAVontade);
        Assert.Equal("Rodízio de Buffet", new Preco { Titulo = "Buffet", TituloAVontade = "Rodízio de %T" }.DescricaoAVontade);
    }

    [Fact]
    public void PrecoPadrao()
    {
        var a = new Preco { TeclaAtalho = 3 };
        var b = new Preco { TeclaAtalho = 2 };
        var padrao = new Preco { TeclaAtalho = 5, Padrao = true };

        // A price flagged as default wins regardless of its key. Otherwise the lowest shortcut key
        // wins (2 over 3), and an empty list gives null.
        Assert.Same(padrao, Preco.ObterPadrao([a, b, padrao]));
        Assert.Same(b, Preco.ObterPadrao([a, b]));
        Assert.Null(Preco.ObterPadrao([]));
    }

    [Fact]
    public void AjustarPadraoMantemUmSoENuncaOFixo()
    {
        var fixo = new Preco { TeclaAtalho = 1, Modalidade = ModalidadePreco.Fixo, Padrao = true };
        var dois = new Preco { TeclaAtalho = 2, Padrao = true };
        var cinco = new Preco { TeclaAtalho = 5, Padrao = true };

        // With three prices flagged, the fixed-price one and the higher key lose the flag, leaving
        // only the per-kilo price with key 2, and null is returned.
        Assert.Null(Preco.AjustarPadrao([fixo, dois, cinco]));
        Assert.Equal([false, true, false], new[] { fixo, dois, cinco }.Select(p => p.Padrao));

        cinco.Padrao = true;
        // Passing the edited price makes it the one that keeps the flag.
        Assert.Null(Preco.AjustarPadrao([fixo, dois, cinco], cinco));
        Assert.Equal([false, false, true], new[] { fixo, dois, cinco }.Select(p => p.Padrao));

        // O alterado desligou o padrão: outro por quilo o assume, o alterado só em último caso.
        cinco.Padrao = false;
        // The return value is the price that took over the flag.
        Assert.Same(dois, Preco.AjustarPadrao([fixo, dois, cinco], cinco));
        Assert.True(dois.Padrao);

        dois.Padrao = false;
        // A fixed price never keeps the flag, even as the only price, so the result is null and
        // there is no default at all.
        Assert.Null(Preco.AjustarPadrao([fixo]));
        Assert.False(fixo.Padrao);
    }

    [Fact]
    public void NumeroDaComanda()
    {
        var hoje = new DateOnly(2026, 10, 5);
        // In daily numbering, the stored next number 40 is ignored on a new day and counting
        // starts at 1, then restarts again the following day.
        var diaria = new ConfiguracaoComanda { NumeroProximaComanda = 40, IniciarZeraTodoDia = 0 };

        Assert.Equal(1, diaria.ReservarNumero(hoje));
        Assert.Equal(2, diaria.ReservarNumero(hoje));
        Assert.Equal(1, diaria.ReservarNumero(hoje.AddDays(1)));

        // Sequential numbering turns the non-positive next number into 1. It then carries on
        // across days without resetting and updates the date of the last comanda.
        var sequencial = new ConfiguracaoComanda { TipoNumeracao = TipoNumeracao.Sequencial, NumeroProximaComanda = -3, DataUltimaComanda = hoje };
        Assert.Equal(1, sequencial.ReservarNumero(hoje));
        Assert.Equal(2, sequencial.ReservarNumero(hoje.AddDays(1)));
        Assert.Equal(hoje.AddDays(1), sequencial.DataUltimaComanda);
    }

    [Fact]
    public void TotalTruncadoOuArredondado()
    {
        // 10 × 0.4567 = 4.567, so truncating gives 4.56 and rounding gives 4.57.
        Assert.Equal(4.56m, Pesagem.CalcularTotal(10m, 0.4567m, truncar: true));
        Assert.Equal(4.57m, Pesagem.CalcularTotal(10m, 0.4567m, truncar: false));
        // 0.25 × 0.5 = 0.125 rounds to 0.13, so ties go away from zero rather than to the even
        // 0.12.
        Assert.Equal(0.13m, Pesagem.CalcularTotal(0.25m, 0.5m, truncar: false));
    }

    [Fact]
    public void ProgressoDaImplantacao()
    {
        var progresso = new ProgressoImplantacao();
        var primeiro = new DateTime(2026, 10, 1);

        // Concluir returns true only the first time. A repeat returns false and keeps the first
        // date.
        Assert.True(progresso.Concluir(EtapaImplantacao.Precos, primeiro));
        Assert.False(progresso.Concluir(EtapaImplantacao.Precos, primeiro.AddDays(1)));
        Assert.Equal(primeiro, progresso.ConcluidaEm(EtapaImplantacao.Precos));
        Assert.Null(progresso.ConcluidaEm(EtapaImplantacao.Balanca));

        // ConcluirTudo fills only stages still open. Precos keeps its date, the other stages take
        // the first call's date, and the second call changes nothing.
        progresso.ConcluirTudo(primeiro.AddDays(2));
        progresso.ConcluirTudo(primeiro.AddDays(3));
        Assert.Equal(primeiro, progresso.PrecosConferidosEm);
        Assert.All(Enum.GetValues<EtapaImplantacao>().Where(e => e != EtapaImplantacao.Precos),
            e => Assert.Equal(primeiro.AddDays(2), progresso.ConcluidaEm(e)));
        // The wizard itself is dated by the first ConcluirTudo call.
        Assert.Equal(primeiro.AddDays(2), progresso.AssistenteConcluidoEm);
        // A value outside the enum is rejected.
        Assert.Throws<ArgumentOutOfRangeException>(() => progresso.Concluir((EtapaImplantacao)99, primeiro));
    }
}
