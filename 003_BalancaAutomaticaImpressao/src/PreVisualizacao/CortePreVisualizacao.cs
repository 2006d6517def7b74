using BalancaAutomatica.Impressao.Documento;

namespace BalancaAutomatica.Impressao.PreVisualizacao;

/// <summary>Marca de corte de papel como sinal visual.</summary>
/// <param name="Tipo">Tipo do corte desenhado.</param>
public sealed record CortePreVisualizacao(
    double X,
    double Y,
    double Largura,
    double Altura,
    TipoCorte Tipo)
    : ElementoPreVisualizacao(X, Y, Largura, Altura)
{
    /// <summary>Linha horizontal de corte, no meio da altura da banda que o codigo reservou no fluxo.</summary>
    public double Linha => Y + Altura / 2d;

    /// <summary>Rotulo curto do corte exibido na marca visual.</summary>
    public string Rotulo => Tipo == TipoCorte.Total ? "corte total" : "corte parcial";
}
