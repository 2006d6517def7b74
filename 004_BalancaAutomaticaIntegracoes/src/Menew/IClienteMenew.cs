/*
 * Public contract for authenticating with credentials, adding a product line to a numbered order,
 * and clearing cached state.
 */
namespace BalancaAutomatica.Integracoes.Menew;

public interface IClienteMenew
{
    Task<string> AutenticarAsync(
        CredenciaisMenew credenciais,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Quantity and unit price are decimals, so fractional quantities can be passed.
    /// </summary>
    Task AdicionarProdutoAsync(
        CredenciaisMenew credenciais,
        int numeroComanda,
        int codigoProduto,
        decimal quantidade,
        decimal valorUnitario,
        CancellationToken cancellationToken = default);

    void LimparCache();
}
