namespace BalancaAutomatica.Impressao;

using BalancaAutomatica.Impressao.Configuracao;
using BalancaAutomatica.Impressao.ImpressoraVirtual;
using BalancaAutomatica.Impressao.Servico;
using BalancaAutomatica.Impressao.Spooler;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

/// <summary>
/// Extensões para registro do módulo de impressão no container de DI.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registra <see cref="IServicoImpressao"/>, o spooler, a impressora virtual e as opções.
    /// </summary>
    /// <param name="services">Container de DI.</param>
    /// <param name="configurar">Configuração opcional das opções.</param>
    /// <returns>O mesmo container, para encadeamento.</returns>
    public static IServiceCollection AddImpressao(
        this IServiceCollection services,
        Action<OpcoesImpressao>? configurar = null)
    {
        ArgumentNullException.ThrowIfNull(services);

        OpcoesImpressao opcoes = new OpcoesImpressao();
        // Runs once, at registration time, before the container is built.
        configurar?.Invoke(opcoes);

        // TryAdd keeps any earlier registration, so on a repeated call this instance and its
        // configuration go unused.
        services.TryAddSingleton(opcoes);
        services.TryAddSingleton<ISpoolerImpressao, SpoolerWindows>();
        services.TryAddSingleton<ImpressoraVirtual.ImpressoraVirtual>();
        services.TryAddSingleton<ServicoImpressao>();
        // Forwards the interface to the concrete singleton, so both resolve to one shared
        // instance.
        services.TryAddSingleton<IServicoImpressao>(sp => sp.GetRequiredService<ServicoImpressao>());

        return services;
    }
}
