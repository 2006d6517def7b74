using System.ComponentModel.DataAnnotations;
using BalancaAutomatica.Core.Modulos.Implantacao.Enums;

namespace BalancaAutomatica.Core.Modulos.Implantacao.Entidades;

/// <summary>
/// O que o operador já concluiu do assistente de primeiros passos. Um registro único.
/// Cada etapa guarda a data em que foi concluída; nula significa "ainda aberta".
/// </summary>
public sealed class ProgressoImplantacao
{
    // UUID v7.
    public Guid Id { get; set; } = Guid.CreateVersion7();

    /// <summary>A chave de licença foi conferida.</summary>
    public DateTime? LicencaValidadaEm { get; set; }

    /// <summary>A tabela de preços foi conferida (inclusive a ausência consciente de uma).</summary>
    public DateTime? PrecosConferidosEm { get; set; }

    /// <summary>A Empresa do cabeçalho foi conferida.</summary>
    public DateTime? EmpresaConferidaEm { get; set; }

    /// <summary>O modelo da etiqueta foi escolhido, pelo menos uma vez.</summary>
    public DateTime? ModeloComandaEscolhidoEm { get; set; }

    /// <summary>A comanda foi conferida numa reimpressão.</summary>
    public DateTime? ComandaConferidaEm { get; set; }

    /// <summary>Os complementos (o fim de página) foram conferidos.</summary>
    public DateTime? ComplementosConferidosEm { get; set; }

    /// <summary>A pesagem foi testada na balança.</summary>
    public DateTime? BalancaTestadaEm { get; set; }

    /// <summary>A impressão foi testada na impressora.</summary>
    public DateTime? ImpressoraTestadaEm { get; set; }

    /// <summary>O terminal foi conferido.</summary>
    public DateTime? TerminalConferidoEm { get; set; }

    /// <summary>A aparência foi conferida.</summary>
    public DateTime? AparenciaConferidaEm { get; set; }

    /// <summary>O assistente foi concluído — a partir daqui as pendências passam a contar.</summary>
    public DateTime? AssistenteConcluidoEm { get; set; }

    /// <summary>
    /// O operador escondeu as pendências restantes. Escondê-las não as conclui: o assistente
    /// continua mostrando o que falta.
    /// </summary>
    public bool PendenciasOcultas { get; set; }

    /// <summary>Quando a etapa foi concluída; nulo se ela ainda está aberta.</summary>
    public DateTime? ConcluidaEm(EtapaImplantacao etapa) => etapa switch
    {
        EtapaImplantacao.Licenca => LicencaValidadaEm,
        EtapaImplantacao.Precos => PrecosConferidosEm,
        EtapaImplantacao.Empresa => EmpresaConferidaEm,
        EtapaImplantacao.ModeloComanda => ModeloComandaEscolhidoEm,
        EtapaImplantacao.Comanda => ComandaConferidaEm,
        EtapaImplantacao.Complementos => ComplementosConferidosEm,
        EtapaImplantacao.Balanca => BalancaTestadaEm,
        EtapaImplantacao.Impressora => ImpressoraTestadaEm,
        EtapaImplantacao.Terminal => TerminalConferidoEm,
        EtapaImplantacao.Aparencia => AparenciaConferidaEm,
        _ => throw new ArgumentOutOfRangeException(nameof(etapa), etapa, "Etapa desconhecida."),
    };

    /// <summary>Conclui a etapa. Uma etapa já concluída não muda (devolve <c>false</c>).</summary>
    public bool Concluir(EtapaImplantacao etapa, DateTime quando)
    {
        // An already-concluded step keeps its first date; calling again never overwrites it and
        // reports false.
        if (ConcluidaEm(etapa) is not null)
        {
            return false;
        }

        // Must list the same steps as ConcluidaEm; a step added to the enum but missing here
        // throws instead of being silently ignored.
        switch (etapa)
        {
            case EtapaImplantacao.Licenca: LicencaValidadaEm = quando; break;
            case EtapaImplantacao.Precos: PrecosConferidosEm = quando; break;
            case EtapaImplantacao.Empresa: EmpresaConferidaEm = quando; break;
            case EtapaImplantacao.ModeloComanda: ModeloComandaEscolhidoEm = quando; break;
            case EtapaImplantacao.Comanda: ComandaConferidaEm = quando; break;
            case EtapaImplantacao.Complementos: ComplementosConferidosEm = quando; break;
            case EtapaImplantacao.Balanca: BalancaTestadaEm = quando; break;
            case EtapaImplantacao.Impressora: ImpressoraTestadaEm = quando; break;
            case EtapaImplantacao.Terminal: TerminalConferidoEm = quando; break;
            case EtapaImplantacao.Aparencia: AparenciaConferidaEm = quando; break;
            default: throw new ArgumentOutOfRangeException(nameof(etapa), etapa, "Etapa desconhecida.");
        }

        // True only when this call set the date, so callers can tell a first conclusion from a
        // repeat.
        return true;
    }

    /// <summary>Marca o assistente como já aplicado a uma instalação existente: nada mais fica pendente.</summary>
    public void ConcluirTudo(DateTime quando)
    {
        // Goes through every enum value, so a new step is covered as long as both switches know
        // it; otherwise this throws.
        foreach (var etapa in Enum.GetValues<EtapaImplantacao>())
        {
            // The result is ignored: steps already concluded keep their original dates.
            Concluir(etapa, quando);
        }

        // Only fills the assistant's date when it is still null, so running this twice keeps the
        // first completion.
        AssistenteConcluidoEm ??= quando;
    }
}
