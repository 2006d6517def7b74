/*
 * Paper cut options for a document: Nenhum, Parcial or Total.
 */
namespace BalancaAutomatica.Impressao.Documento;

public enum TipoCorte
{
    Nenhum,
    Parcial,
    Total
}
