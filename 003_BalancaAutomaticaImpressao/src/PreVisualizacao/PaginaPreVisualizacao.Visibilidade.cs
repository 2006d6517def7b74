namespace BalancaAutomatica.Impressao.PreVisualizacao;

/// <summary>
/// Página montada para a pré-visualização: folhas e elementos posicionados,
/// com dimensões em pontos.
/// </summary>
public sealed partial record PaginaPreVisualizacao
{
    public bool EstaVazia => this.Elementos.Count == 0;

    /// <summary>Índice do primeiro elemento cuja base passa de <paramref name="topo"/> (recorte do visível).</summary>
    public int PrimeiroVisivel(double topo)
    {
        // Binary search assumes the elements are ordered by base, which holds because each element
        // is added at the current Y as it grows.
        int baixo = 0;
        int alto = this.Elementos.Count;

        while (baixo < alto)
        {
            int meio = (baixo + alto) / 2;

            // Elements ending exactly at the top are already out of view and are skipped.
            if (this.Elementos[meio].Base <= topo)
            {
                baixo = meio + 1;
            }
            else
            {
                alto = meio;
            }
        }

        // Returns Count when no element reaches below the top.
        return baixo;
    }
}
