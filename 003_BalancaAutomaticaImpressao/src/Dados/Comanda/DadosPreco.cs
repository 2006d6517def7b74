/*
 * Mutable price settings for one weighing mode: a title, a default flag, ValorVigente, and
 * ValorAVontade with its UtilizarPoliticaAVontade flag.
 */
namespace BalancaAutomatica.Impressao.Dados.Comanda;

public sealed class DadosPreco
{
    public string            Titulo                   { get; set; }
    public ModalidadePesagem Modalidade               { get; set; }
    public bool              Padrao                   { get; set; }
    public bool              UtilizarPoliticaAVontade { get; set; }
    public decimal           ValorVigente             { get; set; }
    public decimal           ValorAVontade            { get; set; }
}
