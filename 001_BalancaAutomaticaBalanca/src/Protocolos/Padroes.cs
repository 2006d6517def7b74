using System.Text.RegularExpressions;

namespace BalancaAutomatica.Balanca.Protocolos;

/// <summary>Expressões regulares compiladas pelo gerador de código-fonte do .NET.</summary>
internal static partial class Padroes
{
    // Elgin DP-15 ou DP-30 Plus
    [GeneratedRegex(@"^\x02(-|\s)\d{4}\x03")]
    public static partial Regex ValidacaoElginDp15Plus();

    // Toledo
    [GeneratedRegex(@"^[^-\d]{1,2}\d{5}[^-\d]{1}$")]
    public static partial Regex ValidacaoToledo();

    // Filizola CS-15 — ProtocoloFilizolaCs15
    [GeneratedRegex(@"[^-\d]{2}(-?\d{5})[^-\d]{2}")]
    public static partial Regex FilizolaCs15();

    // UPX Wind C3 — modos simples e PESO/VALOR/TOTAL como padrão de validação
    [GeneratedRegex(@"^[^-\d]-?\d{5}[^-\d]$|[\D\S] (\d+) +(\d+) +(\d+)[\D\S]")]
    public static partial Regex ValidacaoUpxWindC3();

    // UPX Acqua 15 — ProtocoloUpxAcqua15
    [GeneratedRegex(@"\x02[- ](\d| ){5}(\d| ){7}(\d| ){7}\x03")]
    public static partial Regex ValidacaoUpxAcqua15();

    // Urano US-20/2 POP-S — ProtocoloUranoUs20
    [GeneratedRegex(@"^\x1BT2\x1BB\x1BN0 +\d,\d+ kg|PESO L:  \d+\.\d+kg|^\x02\d{5}\x03$|[0-9?][?,][0-9?]{3}[ ?](kg|k\?|\?g)")]
    public static partial Regex ValidacaoUranoUs20();

    // Urano US-31/2 POP-S — ProtocoloUranoUs31
    [GeneratedRegex(@"(\s|-)\d{2}\.\d{3}")]
    public static partial Regex ValidacaoUranoUs31();

    // Magna LPCR 20 — ProtocoloMagnaLpcr20
    [GeneratedRegex(@"NEG\.|PESO +(\d+,\d+) kg")]
    public static partial Regex ValidacaoMagnaLpcr20();

    // Balmak Elco-15b — ProtocoloBalmakElco15B
    [GeneratedRegex(@"^\D(\d{6})\D")]
    public static partial Regex ValidacaoBalmakElco15B();

    /// <summary>
    /// Used for interpretation only; unlike the validation pattern it is not anchored, so the six
    /// digits may appear anywhere between two non-digits.
    /// </summary>
    [GeneratedRegex(@"\D(\d{6})\D")]
    public static partial Regex BalmakElco15B();

    // UPX Acqua 15 — interpretação do peso
    [GeneratedRegex(@"\x02([- ](\d| ){5})(\d| ){7}(\d| ){7}\x03")]
    public static partial Regex UpxAcqua15();

    /// <summary>
    /// Group 1 keeps the leading space or minus, so the sign reaches the gram parser.
    /// </summary>
    [GeneratedRegex(@"((\s|-)\d{2}\.\d{3})")]
    public static partial Regex UranoUs31();

    /// <summary>
    /// Group 1 holds the optional minus and five digits, read as grams.
    /// </summary>
    [GeneratedRegex(@"^[^-\d](-?\d{5})[^-\d]$")]
    public static partial Regex UpxWindC3Simples();

    /// <summary>
    /// Three numeric groups in order: weight in grams, price per kilo in cents, total in cents.
    /// </summary>
    [GeneratedRegex(@"[\D\S] (\d+) +(\d+) +(\d+)[\D\S]")]
    public static partial Regex UpxWindC3PesoValorTotal();

    /// <summary>
    /// Group 1 keeps the comma, so the caller strips non-digits before converting.
    /// </summary>
    [GeneratedRegex(@"PESO +(\d+,\d+) kg")]
    public static partial Regex MagnaPeso();

    // Urano US-20/2 POP-S — limpeza de resposta bruta
    [GeneratedRegex(@"^\x02\d{5}\x03$")]
    public static partial Regex UranoBasico();

    /// <summary>
    /// Matched after commas become dots, so "1,234 kg" and "1.234 kg" both give group 1 "1.234".
    /// </summary>
    [GeneratedRegex(@"(\d\.\d{3}) kg")]
    public static partial Regex UranoPeso();

    /// <summary>
    /// A match means the reply is already clean; RemoverRuidos builds its output to fit the second
    /// alternative.
    /// </summary>
    [GeneratedRegex(@"^\x1BT2\x1BB\x1BN0 +\d,\d+ kg|PESO L:  \d+\.\d+kg")]
    public static partial Regex UranoLimpo();

    /// <summary>
    /// Each match is one noisy copy of the weight, where '?' may replace any character; Multiline
    /// lets several lines be scanned.
    /// </summary>
    [GeneratedRegex(@"[0-9?][?,][0-9?]{3}[ ?](kg|k\?|\?g)", RegexOptions.Multiline)]
    public static partial Regex UranoComRuidos();
}
