namespace BalancaAutomatica.Balanca.Pesagem;

/// <summary>
/// Estado de UI/diagnostico, derivado dos eventos da maquina de pesagem.
/// </summary>
public enum StatusPesagem
{
    /// <summary>
    /// Also the initial state and the state after a zero net or a reset.
    /// </summary>
    Aguardando,
    Estabilizando,
    Estabilizado
}
