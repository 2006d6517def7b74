namespace BalancaAutomatica.Integracoes.Cep;

/// <summary>
/// Looks up a postal code and returns its street, district, city and state.
/// </summary>
public interface IServicoCep
{
    Task<EnderecoCep> ConsultarAsync(string cep, CancellationToken cancellationToken = default);
}
