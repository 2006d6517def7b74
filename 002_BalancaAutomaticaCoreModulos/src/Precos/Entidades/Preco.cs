using BalancaAutomatica.Core.Modulos.Precos.Enums;

namespace BalancaAutomatica.Core.Modulos.Precos.Entidades;

public sealed class Preco
{
    public Guid Id { get; set; } = Guid.CreateVersion7();

    public string Titulo { get; set; } = "";

    /// <summary>A tecla (1 a 9) com que este preço é acessado na pesagem.</summary>
    public int TeclaAtalho { get; set; } = 1;

    public ModalidadePreco Modalidade { get; set; }

    /// <summary>
    /// %T is replaced by Titulo. With Titulo "Buffet" and no TituloAVontade, DescricaoAVontade is
    /// "Buffet à vontade".
    /// </summary>
    public const string TituloAVontadePadrao = "%T à vontade";

    public string? TituloAVontade { get; set; }

    /// <summary>O título do preço-à-vontade: o próprio, ou o padrão "<Titulo> à vontade".</summary>
    public string DescricaoAVontade =>
        (string.IsNullOrWhiteSpace(TituloAVontade) ? TituloAVontadePadrao : TituloAVontade)
            .Replace("%T", Titulo);

    /// <summary>
    /// Padrão aplicado ao abrir a tela de registro. Exatamente um preço cadastrado tem o padrão ligado.
    /// Preço Fixo não pode ser padrão.
    /// </summary>
    public bool Padrao { get; set; }

    public decimal Tara { get; set; }

    public TipoPreco Segunda { get; set; }

    public TipoPreco Terca { get; set; }

    public TipoPreco Quarta { get; set; }

    public TipoPreco Quinta { get; set; }

    public TipoPreco Sexta { get; set; }

    /// <summary>
    /// Weekends default to Especial; the weekdays keep the enum's zero value.
    /// </summary>
    public TipoPreco Sabado { get; set; } = TipoPreco.Especial;

    public TipoPreco Domingo { get; set; } = TipoPreco.Especial;

    public ValoresPreco Comum { get; set; } = new();

    public ValoresPreco Especial { get; set; } = new();

    public ValoresPreco Especial2 { get; set; } = new();

    public bool UtilizarPoliticaAVontade { get; set; }

    public bool UtilizarCodigo { get; set; }

    public bool UtilizarPrecosPorHorario { get; set; }

    public List<PrecoHorario> Horarios { get; set; } = [];

    // ----- Regras de cálculo: quem precifica é o modelo, não Pesagem nem Terminal -----

    /// <summary>Tipo (Comum/Especial/Especial 2) aplicado num dia da semana.</summary>
    public TipoPreco TipoDoDia(DayOfWeek dia) => dia switch
    {
        DayOfWeek.Monday => Segunda,
        DayOfWeek.Tuesday => Terca,
        DayOfWeek.Wednesday => Quarta,
        DayOfWeek.Thursday => Quinta,
        DayOfWeek.Friday => Sexta,
        DayOfWeek.Saturday => Sabado,
        _ => Domingo,
    };

    /// <summary>Valores (preço por quilo e código) de um tipo de preço.</summary>
    public ValoresPreco Valores(TipoPreco tipo) => tipo switch
    {
        TipoPreco.Especial => Especial,
        TipoPreco.Especial2 => Especial2,
        _ => Comum,
    };

    /// <summary>Primeiro horário que contém a hora informada, ou null se nenhum.</summary>
    public PrecoHorario? HorarioVigente(TimeOnly hora)
    {
        if (!UtilizarPrecosPorHorario)
        {
            return null;
        }

        // Seconds are dropped, so 11:00:45 still falls in a slot ending at 11:00.
        var minuto = new TimeOnly(hora.Hour, hora.Minute);
        // Slots are ordered by start, so among overlapping slots the earliest-starting one wins. A
        // slot with Fim before Inicio never matches.
        return Horarios.OrderBy(h => h.Inicio).FirstOrDefault(h => h.Contem(minuto));
    }

    /// <summary>Valores vigentes no momento informado: o horário que contém a hora atual, ou os genéricos.</summary>
    public ValoresPreco ValoresVigentes(DateTime agora)
    {
        var tipo = TipoDoDia(agora.DayOfWeek);
        // The weekday picks the type first. A matching slot supplies its values for that type;
        // otherwise the price's own values for the same type apply.
        return HorarioVigente(TimeOnly.FromDateTime(agora))?.Valores(tipo) ?? Valores(tipo);
    }

    /// <summary>Preço por quilo vigente no momento informado.</summary>
    public decimal ValorVigente(DateTime agora) => ValoresVigentes(agora).Valor;

    /// <summary>Preço à vontade vigente no momento informado.</summary>
    public decimal ValorAVontadeVigente(DateTime agora) => ValoresVigentes(agora).ValorAVontade;

    /// <summary>Código de balança vigente no momento informado (&lt;a vontade&gt; ou &lt;valor&gt;).</summary>
    public int? CodigoVigente(DateTime agora, bool aVontade)
    {
        // Returns null while codes are off, even if codes are stored.
        if (!UtilizarCodigo)
        {
            return null;
        }

        var valores = ValoresVigentes(agora);
        return aVontade ? valores.CodigoAVontade : valores.Codigo;
    }

    /// <summary>O preço padrão: o único Padrao que ainda existir; na falta dele, o de menor <see cref="TeclaAtalho"/>.</summary>
    public static Preco? ObterPadrao(IEnumerable<Preco> precos) => precos
        .OrderByDescending(p => p.Padrao)
        .ThenBy(p => p.TeclaAtalho)
        .FirstOrDefault();

    /// <summary>
    /// Garante o invariante de <see cref="Padrao"/>: preço Fixo nunca é padrão; dentre os demais,
    /// se <paramref name="alterado"/> tem o padrão ligado, só ele o mantém. Se ninguém ficar com o
    /// padrão, o primeiro preço por quilo, conforme as teclas de atalho, vira o padrão no lugar.
    /// Devolve o que virou o padrão, ou null se nada mudou; quem persiste deve gravá-lo.
    /// </summary>
    public static Preco? AjustarPadrao(IReadOnlyCollection<Preco> precos, Preco? alterado = null)
    {
        // Fixo prices always lose the flag. When alterado turned it on, every other price loses it
        // too.
        foreach (var p in precos)
        {
            if (p.Modalidade == ModalidadePreco.Fixo ||
                (alterado is { Padrao: true } && p.Id != alterado.Id))
            {
                p.Padrao = false;
            }
        }

        // If several are still on (alterado null or off), the lowest key keeps it. For example,
        // keys 2 and 5 leave only 2.
        var ativos = precos.Where(p => p.Padrao).OrderBy(p => p.TeclaAtalho).ToList();
        foreach (var desligar in ativos.Skip(1))
        {
            desligar.Padrao = false;
        }

        // Null here only means no new default was picked; the passes above may still have changed
        // flags.
        if (ativos.Count > 0)
        {
            return null;
        }

        // Ninguém tem o padrão: o de menor tecla vira. Só um preço por quilo (o fixo nunca é
        // padrão), e o que acabou de ser alterado só em último caso.
        var substituto = precos
            .Where(p => p.Modalidade == ModalidadePreco.PorQuilo)
            .OrderBy(p => p.Id == alterado?.Id)
            .ThenBy(p => p.TeclaAtalho)
            .FirstOrDefault();

        // With no per-kilo price (empty list or only Fixo), nobody holds the flag and null comes
        // back.
        if (substituto is not null)
        {
            substituto.Padrao = true;
        }

        return substituto;
    }

    /// <summary>
    /// Valid TeclaAtalho range; a unique index also forbids two prices sharing a key.
    /// </summary>
    public const int TeclaMinima = 1;

    public const int TeclaMaxima = 9;
}
