namespace BalancaAutomatica.Impressao.PreVisualizacao;

/// <summary>Elemento normalizado do preview: posicao e tamanho em unidades do papel.</summary>
/// <param name="X">Posicao horizontal do elemento.</param>
/// <param name="Y">Posicao vertical do elemento.</param>
/// <param name="Largura">Largura do elemento.</param>
/// <param name="Altura">Altura do elemento.</param>
public abstract record ElementoPreVisualizacao(double X, double Y, double Largura, double Altura)
{
    /// <summary>Base vertical do elemento (Y + Altura), util para montar o preview.</summary>
    public double Base => Y + Altura;
}
