using BalancaAutomatica.Impressao.Documento;

namespace BalancaAutomatica.Impressao.PreVisualizacao;

/// <summary>Codigo de barras real: barras a partir da sequencia de barras ja calculada, e o valor decodificado abaixo.</summary>
/// <param name="Barras">Barras pretas em ordem, com posicao e largura em unidades do papel.</param>
/// <param name="AlturaBarras">Altura das barras, em unidades do papel.</param>
/// <param name="TextoLegivel">Valor decodificado abaixo do codigo.</param>
/// <param name="LarguraCaractereTexto">Largura do caractere do texto legivel, em unidades do papel.</param>
/// <param name="AlturaCaractereTexto">Altura do caractere do texto legivel, em unidades do papel.</param>
/// <param name="Tipo">Simbologia do codigo.</param>
public sealed record CodigoBarrasPreVisualizacao(
    double X,
    double Y,
    double Largura,
    double Altura,
    IReadOnlyList<BarraCodigo> Barras,
    double AlturaBarras,
    string TextoLegivel,
    double LarguraCaractereTexto,
    double AlturaCaractereTexto,
    TipoCodigoBarras Tipo)
    : ElementoPreVisualizacao(X, Y, Largura, Altura);
