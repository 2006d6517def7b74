namespace BalancaAutomatica.Balanca.Serial;

/// <summary>Resultado de uma busca automática entre as portas informadas (<see cref="DetectorBalanca.ProcurarAsync"/>).</summary>
public sealed record ResultadoDeteccaoBalanca(
    IReadOnlyList<BalancaEncontrada> Encontradas,
    IReadOnlyList<string> PortasTestadas,
    IReadOnlyList<string> PortasIndisponiveis);
