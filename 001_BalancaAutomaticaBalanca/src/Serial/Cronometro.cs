namespace BalancaAutomatica.Balanca.Serial;

/// <summary>Mede intervalos decorridos sem depender do tempo de parede.</summary>
internal sealed class Cronometro(TimeProvider relogio)
{
    private readonly long _inicio = relogio.GetTimestamp();

    /// <summary>
    /// Built on monotonic timestamps, so clock adjustments do not stretch or shorten time limits.
    /// </summary>
    public TimeSpan Elapsed => relogio.GetElapsedTime(_inicio);
}
