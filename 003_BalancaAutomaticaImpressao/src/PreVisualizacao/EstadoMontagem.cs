using BalancaAutomatica.Impressao;
using BalancaAutomatica.Impressao.Documento;
using BalancaAutomatica.Impressao.PreVisualizacao;

namespace BalancaAutomatica.Impressao.PreVisualizacao;

/// <summary>Folha da montagem da impressora: a banda acumulada entre dois cortes.</summary>
public readonly record struct FolhaPreVisualizacao(double Y, double Altura);

/// <summary>Estado mutavel da montagem: acumula a pagina e as folhas cortadas durante a passada do interpretador.</summary>
internal sealed class EstadoMontagem
{
    private readonly List<FolhaPreVisualizacao> _folhas = new();

    private double? _inicioFolha;

    /// <param name="larguraPapel">Largura total do papel usada pelo preview, em milimetros.</param>
    public EstadoMontagem(double larguraPapel)
    {
        LarguraPapel = larguraPapel;
        Elementos = new List<ElementoPreVisualizacao>();
    }

    /// <summary>Largura total do papel usada pelo preview, em milimetros.</summary>
    public double LarguraPapel { get; }

    /// <summary>Posicao vertical do cursor de impressao, em unidades do papel.</summary>
    public double Y { get; set; }

    /// <summary>Elementos ja concretos acumulados na pagina.</summary>
    public List<ElementoPreVisualizacao> Elementos { get; }

    /// <summary>Abre a banda da folha onde o cursor esta agora; idempotente dentro da folha.</summary>
    public void AbrirFolha()
    {
        if (_inicioFolha is not null)
        {
            return;
        }

        _inicioFolha = Y;
        // Reserves a 16-unit top band at the start of each sheet. A second call inside the same
        // sheet returns early, so the band is reserved only once.
        Y += MontadorPreVisualizacao.MargemSuperior;
    }

    /// <summary>Fecha a folha corrente na posicao do corte.</summary>
    /// <param name="fim">Posicao do corte no fluxo da impressora.</param>
    public void FecharFolha(double fim)
    {
        if (_inicioFolha is not { } inicio)
        {
            // A cut with no open sheet records nothing, so consecutive cuts never produce empty
            // sheets.
            return;
        }

        // The sheet height includes the reserved top band.
        _folhas.Add(new FolhaPreVisualizacao(inicio, fim - inicio));
        _inicioFolha = null;
    }

    /// <summary>Encerra a pagina fechando a ultima folha e reservando margem de fundo.</summary>
    public PaginaPreVisualizacao Concluir()
    {
        if (_inicioFolha is not null)
        {
            // The 24-unit bottom margin is added only when a sheet is still open. For example, a
            // sheet opened at Y=0 (cursor moves to 16) with content ending at 100 closes at 124,
            // giving sheet (0, 124).
            Y += MontadorPreVisualizacao.MargemInferior;
            FecharFolha(Y);
        }

        // Documento sem elemento concreto e pagina inexistente: preview e paginacao nunca mostram
        // uma pagina aparente sem conteudo
        if (Elementos.Count == 0)
        {
            // Sheets that were opened with no elements drawn are dropped here.
            return new PaginaPreVisualizacao(LarguraPapel, 0, Array.Empty<FolhaPreVisualizacao>(), Array.Empty<ElementoPreVisualizacao>());
        }

        return new PaginaPreVisualizacao(LarguraPapel, Y, _folhas, Elementos);
    }
}
