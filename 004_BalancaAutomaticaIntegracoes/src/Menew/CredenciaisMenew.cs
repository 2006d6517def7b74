namespace BalancaAutomatica.Integracoes.Menew;

/// <summary>
/// Credenciais para autenticar no sistema Menew.
/// </summary>
public sealed record CredenciaisMenew(string Login, string Senha, string Store)
{
    /// <summary>Texto das credenciais sem a senha.</summary>
    public override string ToString() => $"CredenciaisMenew {{ Login = {Login}, Store = {Store} }}";
}
