using System;

namespace BalancaAutomatica.Integracoes;

/// <summary>Endereços e tempos das APIs integradas.</summary>
public sealed class OpcoesIntegracoes
{
    /// <summary>
    /// Defaults used unless configured; AddIntegracoes requires both URLs to be absolute, and the
    /// token validity (1 h 45 min) and send timeout (30 s) to be positive.
    /// </summary>
    public const string MenewUrlPadrao = "https://public-api.prod.menew.cloud/";
    public const string ViaCepUrlPadrao = "https://viacep.com.br/";

    /// <summary>URL base da API Menew.</summary>
    public string MenewUrl { get; set; } = MenewUrlPadrao;

    /// <summary>URL base do ViaCEP.</summary>
    public string ViaCepUrl { get; set; } = ViaCepUrlPadrao;

    /// <summary>Validade usada antes de renovar o token da Menew.</summary>
    public TimeSpan ValidadeTokenMenew { get; set; } = TimeSpan.FromHours(1.75);

    /// <summary>Timeout adicional aplicado somente ao envio de produtos.</summary>
    public TimeSpan TimeoutLancamentoMenew { get; set; } = TimeSpan.FromSeconds(30);
}
