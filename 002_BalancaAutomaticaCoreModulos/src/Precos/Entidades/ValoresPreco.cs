/*
 * Holds one set of prices: Valor and ValorAVontade, each paired with an optional code.
 */
namespace BalancaAutomatica.Core.Modulos.Precos.Entidades;

public sealed class ValoresPreco
{
    public decimal Valor { get; set; }

    public decimal ValorAVontade { get; set; }

    public int? Codigo { get; set; }

    public int? CodigoAVontade { get; set; }
}
