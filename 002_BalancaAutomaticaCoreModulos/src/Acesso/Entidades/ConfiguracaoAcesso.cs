namespace BalancaAutomatica.Core.Modulos.Acesso.Entidades;

/// <summary>
/// Configuração de acesso por papel. Um registro único do banco
/// — o mesmo padrão de ConfiguracaoBalanca.
/// </summary>
/// <remarks>
/// As senhas ficam guardadas apenas como hash.
/// </remarks>
public sealed class ConfiguracaoAcesso
{
    // UUID v7.
    public Guid Id { get; set; } = Guid.CreateVersion7();

    /// <summary>
    /// O controle de acesso por senha está ativo? Desligado (o padrão) o sistema não pede
    /// senha em lugar nenhum.
    /// </summary>
    public bool UsarControleAcesso { get; set; }

    /// <summary>Hash da senha do Administrador; null enquanto não criada.</summary>
    public string? SenhaAdminHash { get; set; }

    /// <summary>Hash da senha do Gerente; null enquanto não criada.</summary>
    public string? SenhaGerenteHash { get; set; }
}
