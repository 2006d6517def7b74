/*
 * Four alignment options for documents: Esquerda, Centro, Direita and Justificado.
 */
namespace BalancaAutomatica.Impressao.Documento;

public enum Alinhamento
{
    Esquerda,
    Centro,
    Direita,
    Justificado
}
