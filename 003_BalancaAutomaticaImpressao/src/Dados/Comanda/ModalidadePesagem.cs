/*
 * Two weighing modes, PorQuilo and Fixo, shared by weighing and price data.
 */
namespace BalancaAutomatica.Impressao.Dados.Comanda;

public enum ModalidadePesagem
{
    PorQuilo,
    Fixo
}
