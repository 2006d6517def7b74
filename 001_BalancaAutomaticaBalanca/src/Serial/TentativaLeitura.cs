/*
 * Holds the bytes of the last response, starting as an empty array.
 */
namespace BalancaAutomatica.Balanca.Serial;

internal sealed class TentativaLeitura
{
    public byte[] UltimaResposta { get; set; } = [];
}
