/*
 * Records one weighing: its date, number, Modalidade, description, optional code, unit price,
 * measured weight, AVontade flag, quantity and total. CalcularTotal derives a total from unit
 * price and quantity.
 */
using BalancaAutomatica.Core.Modulos.Precos.Enums;

namespace BalancaAutomatica.Core.Modulos.Pesagens.Entidades;

public sealed class Pesagem
{
    public Guid Id { get; set; } = Guid.CreateVersion7();

    public DateTime Data { get; set; }

    public int Numero { get; set; }

    public ModalidadePreco Modalidade { get; set; }

    public string Descricao { get; set; } = "";

    public int? Codigo { get; set; }

    public decimal ValorUnitario { get; set; }

    public decimal PesoAferido { get; set; }

    public bool AVontade { get; set; }

    public decimal Quantidade { get; set; }

    public decimal Total { get; set; }

    /// <summary>
    /// O total pode vir truncado (descarta as frações de centavo) em vez de arredondado.
    /// </summary>
    public static decimal CalcularTotal(decimal valorUnitario, decimal quantidade, bool truncar)
    {
        var bruto = valorUnitario * quantidade;

        // Truncating scales to cents and cuts toward zero, so 12.345 gives 12.34. Rounding sends
        // midpoints away from zero, so 12.345 gives 12.35 and -12.345 gives -12.35.
        return truncar ? Math.Truncate(bruto * 100) / 100 : Math.Round(bruto, 2, MidpointRounding.AwayFromZero);
    }
}
