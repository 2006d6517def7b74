/*
 * A protocol that checks the response text received so far to confirm it or resend the command.
 */
namespace BalancaAutomatica.Balanca.Protocolos;

internal interface IProtocoloAcumulativo : IProtocoloBalanca
{
    bool RespostaConfirmada(string acumulado);

    bool DeveReenviarComando(string acumulado);
}
