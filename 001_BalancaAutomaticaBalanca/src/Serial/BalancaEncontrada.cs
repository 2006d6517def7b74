namespace BalancaAutomatica.Balanca.Serial;

/// <param name="Porta">Porta em que a balança respondeu.</param>
/// <param name="Configuracao">Configuração serial com que respondeu.</param>
/// <param name="Protocolos">
/// Os protocolos que reconheceram a resposta, em ordem de precedência.
/// </param>
/// <param name="Leitura">
/// A primeira leitura, já validada pelo protocolo.
/// </param>
/// <param name="Resposta">
/// A resposta original, conforme o aparelho a enviou — para exibir em diagnóstico
/// sem remontar o quadro.
/// </param>
public sealed record BalancaEncontrada(
    string Porta,
    ConfiguracaoSerial Configuracao,
    IReadOnlyList<IProtocoloBalanca> Protocolos,
    LeituraBalanca Leitura,
    string Resposta);
