/*
 * Deterministic TimeProvider whose time is a tick counter that moves only through Avancar or when
 * a timer is created. A one-shot timer advances the clock by its due time and runs its callback
 * synchronously inside CreateTimer, before the timer is returned.
 */
using System.Threading;

namespace BalancaAutomatica.Balanca.Simulacao;

/// <summary>
/// Relógio determinístico. <see cref="CreateTimer"/> avança o relógio até o vencimento e dispara o callback
/// imediatamente; timers periódicos não são suportados.
/// </summary>
internal sealed class RelogioSimulado : TimeProvider
{
    private static readonly DateTimeOffset Origem = new(2026, 9, 23, 11, 0, 0, TimeSpan.Zero);
    private readonly Lock _lock = new();
    private long _ticks;

    public TimeSpan Decorrido
    {
        get { lock (_lock) return TimeSpan.FromTicks(_ticks); }
    }

    /// <summary>
    /// One timestamp unit is one tick, so advancing 1.5 s raises GetTimestamp by 15,000,000.
    /// </summary>
    public override long TimestampFrequency => TimeSpan.TicksPerSecond;

    public override long GetTimestamp()
    {
        lock (_lock) return _ticks;
    }

    public override DateTimeOffset GetUtcNow() => Origem + Decorrido;

    public void Avancar(TimeSpan tempo)
    {
        // Zero or negative spans are ignored, so time never goes backwards.
        if (tempo <= TimeSpan.Zero) return;
        lock (_lock) _ticks += tempo.Ticks;
    }

    public override ITimer CreateTimer(
        TimerCallback callback,
        object? state,
        TimeSpan dueTime,
        TimeSpan period)
    {
        ArgumentNullException.ThrowIfNull(callback);
        if (period != Timeout.InfiniteTimeSpan && period != TimeSpan.Zero)
            throw new NotSupportedException("O relógio simulado não suporta timers periódicos.");

        // An infinite due time never fires, so the clock stays put and the callback is not called.
        if (dueTime == Timeout.InfiniteTimeSpan)
            return new TimerSimulado();

        Avancar(dueTime);
        callback(state);
        return new TimerSimulado();
    }
}
