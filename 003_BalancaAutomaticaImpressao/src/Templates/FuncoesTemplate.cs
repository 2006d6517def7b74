/*
 * Helper functions imported into every render context so templates can format currency and numbers
 * in pt-BR. They can also mark text as raw HTML; HtmlBruto is the marker type that
 * ContextoTemplate leaves unescaped.
 */
using System.Globalization;

namespace BalancaAutomatica.Impressao.Templates;

public sealed record HtmlBruto(string Html)
{
    public override string ToString() => Html;
}

/// <summary>Funções disponíveis dentro dos templates Scriban.</summary>
public static class FuncoesTemplate
{
    public static CultureInfo Cultura { get; } = CultureInfo.GetCultureInfo("pt-BR");

    public static string Moeda(object? valor) => Formatar(valor, "C2");

    /// <summary>
    /// Decimal places are clamped to 0–10, so a request for 15 uses format N10 and -1 uses N0.
    /// </summary>
    public static string Numero(object? valor, int casas = 2)
        => Formatar(valor, "N" + Math.Clamp(casas, 0, 10));

    public static string Formatar(object? valor, string formato)
        => valor is IFormattable formatavel
            ? formatavel.ToString(string.IsNullOrEmpty(formato) ? null : formato, Cultura)
            : valor?.ToString() ?? string.Empty;

    /// <summary>
    /// An HtmlBruto argument is unwrapped rather than nested, so marking text raw twice is
    /// harmless.
    /// </summary>
    public static HtmlBruto Bruto(object? valor)
        => new(valor is HtmlBruto html ? html.Html : Convert.ToString(valor, Cultura) ?? string.Empty);
}
