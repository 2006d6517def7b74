/*
 * Mutable additional product: ordering number, description and an optional unit value.
 */
namespace BalancaAutomatica.Impressao.Dados.Comanda;

public sealed class DadosProdutoAdicional
{
    public int      Ordem         { get; set; }
    public string   Descricao     { get; set; }
    public decimal? ValorUnitario { get; set; }
}
