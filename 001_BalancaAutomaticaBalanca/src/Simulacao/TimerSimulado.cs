namespace BalancaAutomatica.Balanca.Simulacao;

/// <summary>Cronômetro inerte, para os testes que só emprestam a interface <see cref="ITimer"/>.</summary>
internal sealed class TimerSimulado : ITimer
{
    /// <summary>
    /// Never schedules anything; returning false reports that the timer was not changed.
    /// </summary>
    public bool Change(TimeSpan dueTime, TimeSpan period) => false;

    public void Dispose()
    {
    }

    public ValueTask DisposeAsync() => ValueTask.CompletedTask;
}
