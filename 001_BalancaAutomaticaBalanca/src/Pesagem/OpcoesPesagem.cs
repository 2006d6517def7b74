/*
 * Stabilization thresholds used by MaquinaEstadoPesagem, whose constructor rejects a count below 1
 * and negative weights.
 */
namespace BalancaAutomatica.Balanca.Pesagem;

/// <summary>
/// Regras de estabilizacao independentes do protocolo e da fonte serial.
/// </summary>
public sealed record OpcoesPesagem(
    int LeiturasIguaisNecessarias,
    decimal PesoMinimoKg,
    decimal ToleranciaKg = 0.006m,
    bool IgnorarInstavelAposEstabilizar = false)
{
    public static OpcoesPesagem Para(
        IProtocoloBalanca protocolo,
        int leiturasIguaisNecessarias,
        decimal pesoMinimoKg)
    {
        ArgumentNullException.ThrowIfNull(protocolo);

        // Tolerance is fixed at 0.006 kg; only the ignore-unstable flag is taken from the
        // protocol.
        return new OpcoesPesagem(
            leiturasIguaisNecessarias,
            pesoMinimoKg,
            0.006m,
            protocolo.IgnorarInstavelAposEstabilizar);
    }
}
