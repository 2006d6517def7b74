namespace BalancaAutomatica.Impressao.Layout.Grade;

/// <summary>
/// Como o filho se posiciona dentro da própria célula quando a célula tem folga.
/// </summary>
internal enum AlinhamentoVertical
{
    /// <summary>
    /// Topo comes first, so by default a child sits at the top of its cell.
    /// </summary>
    Topo,
    Meio,
    Base
}
