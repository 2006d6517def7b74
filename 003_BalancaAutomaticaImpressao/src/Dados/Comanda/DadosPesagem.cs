/*
 * Mutable record of one weighing on a comanda: sequence number, date, description, mode, unit
 * value, measured weight, quantity and total.
 */
namespace BalancaAutomatica.Impressao.Dados.Comanda;

public sealed class DadosPesagem
{
    public int               Numero        { get; set; }
    /// <summary>
    /// Nullable, unlike Numero, so a weighing may carry no code.
    /// </summary>
    public int?              Codigo        { get; set; }
    public DateTime          Data          { get; set; }
    public string            Descricao     { get; set; }
    public ModalidadePesagem Modalidade    { get; set; }
    public decimal           ValorUnitario { get; set; }
    public decimal           PesoAferido   { get; set; }
    public decimal           Quantidade    { get; set; }
    public decimal           Total         { get; set; }
}
