/*
 * Registers the integration options and their checks, the shared clock, the Menew token cache,
 * three Refit clients and the services that use them. Each client's base address is read from the
 * options when its HttpClient is configured, so the validated URLs are the ones the clients use.
 */
using System;
using BalancaAutomatica.Integracoes.Cep;
using BalancaAutomatica.Integracoes.Menew;
using BalancaAutomatica.Integracoes.Menew.Requisicoes;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Polly;
using Refit;

namespace BalancaAutomatica.Integracoes;

public static class IntegracoesServiceCollectionExtensions
{
    /// <summary>Registra os clientes HTTP gerados previamente e os serviços de uso interno.</summary>
    public static IServiceCollection AddIntegracoes(this IServiceCollection services, Action<OpcoesIntegracoes>? configurar = null)
    {
        ArgumentNullException.ThrowIfNull(services);

        var options = services.AddOptions<OpcoesIntegracoes>();
        // Without a delegate, the property defaults of OpcoesIntegracoes apply, and they still go
        // through the checks below.
        if (configurar is not null)
            options.Configure(configurar);

        // These checks run when the options value is first resolved, so a relative or malformed
        // URL raises an options validation error before new Uri is reached.
        options
            .Validate(o => Uri.TryCreate(o.MenewUrl, UriKind.Absolute, out _), "OpcoesIntegracoes.MenewUrl deve ser uma URL absoluta.")
            .Validate(o => Uri.TryCreate(o.ViaCepUrl, UriKind.Absolute, out _), "OpcoesIntegracoes.ViaCepUrl deve ser uma URL absoluta.")
            .Validate(o => o.ValidadeTokenMenew > TimeSpan.Zero, "OpcoesIntegracoes.ValidadeTokenMenew deve ser positiva.")
            .Validate(o => o.TimeoutLancamentoMenew > TimeSpan.Zero, "OpcoesIntegracoes.TimeoutLancamentoMenew deve ser positivo.");

        // TryAdd leaves in place any clock or token cache registered earlier, so a caller-supplied
        // TimeProvider drives token expiry.
        services.TryAddSingleton(TimeProvider.System);
        services.TryAddSingleton<CacheTokenMenew>();

        var settings = RequisicoesMenew.CriarSettings();
        services.AddRefitGeneratedClient<IApiMenewAutenticacao>(settings)
            .ConfigureHttpClient((sp, cliente) => cliente.BaseAddress = new Uri(Opcoes(sp).MenewUrl))
            .AddStandardResilienceHandler();
        // The product-posting client gets only a timeout pipeline from TimeoutLancamentoMenew,
        // instead of the standard handler the other two clients use.
        services.AddRefitGeneratedClient<IApiMenewLancamento>(settings)
            .ConfigureHttpClient((sp, cliente) => cliente.BaseAddress = new Uri(Opcoes(sp).MenewUrl))
            .AddResilienceHandler("menew-lancamento", (pipeline, contexto) => pipeline.AddTimeout(Opcoes(contexto.ServiceProvider).TimeoutLancamentoMenew));

        services.AddRefitGeneratedClient<IApiViaCep>(settings)
            .ConfigureHttpClient((sp, cliente) => cliente.BaseAddress = new Uri(Opcoes(sp).ViaCepUrl))
            .AddStandardResilienceHandler();

        services.TryAddTransient<IClienteMenew, ClienteMenew>();
        // Registered as transient, so each resolved ServicoCep starts with its own empty cache.
        services.TryAddTransient<IServicoCep, ServicoCep>();

        return services;
    }

    private static OpcoesIntegracoes Opcoes(IServiceProvider sp) =>
        sp.GetRequiredService<IOptions<OpcoesIntegracoes>>().Value;
}
