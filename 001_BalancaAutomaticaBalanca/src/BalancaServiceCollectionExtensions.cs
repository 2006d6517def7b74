using BalancaAutomatica.Balanca.Serial;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;

namespace BalancaAutomatica.Balanca;

/// <summary>Registro no <c>IServiceCollection</c>.</summary>
public static class BalancaServiceCollectionExtensions
{
    /// <summary>
    /// Registra <see cref="IFabricaBalanca"/>. A fábrica resolve <see cref="ILoggerFactory"/> se existir,
    /// mas não exige logging.
    /// </summary>
    public static IServiceCollection AddBalanca(
        this IServiceCollection services,
        OpcoesLeituraSerial? opcoes = null)
    {
        ArgumentNullException.ThrowIfNull(services);

        // TryAdd keeps any IFabricaBalanca registered earlier, so calling AddBalanca twice leaves
        // the first factory and its options in place.
        services.TryAddSingleton<IFabricaBalanca>(sp => new FabricaBalanca(
            sp.GetService<ILoggerFactory>(),
            opcoes));

        return services;
    }
}
