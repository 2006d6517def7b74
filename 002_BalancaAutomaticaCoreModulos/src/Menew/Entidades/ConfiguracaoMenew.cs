namespace BalancaAutomatica.Core.Modulos.Menew.Entidades;

public sealed class ConfiguracaoMenew
{
    public Guid Id { get; set; } = Guid.CreateVersion7();

    public bool Habilitado { get; set; }

    /// <summary>
    /// Defaults to empty, not null; the mapping sets a 200-character limit.
    /// </summary>
    public string Login { get; set; } = "";

    /// <summary>Senha em forma protegida; nunca em texto puro.</summary>
    public string? SenhaProtegida { get; set; }

    public string Store { get; set; } = "";
}
