namespace BalancaAutomatica.Core.Modulos.Licenciamento.Entidades;

public sealed class Ativacao
{
    /// <summary>
    /// String key that is not generated; callers must assign it.
    /// </summary>
    public string Id { get; set; } = "";

    /// <summary>Token de ativação; vazio enquanto a balança não foi ativada.</summary>
    public string? Token { get; set; }
}
