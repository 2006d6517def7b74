using System.Globalization;
using System.Linq;

namespace BalancaAutomatica.Balanca.Protocolos;

/// <summary>
/// Utilitários compartilhados pelos adaptadores de protocolo: conversão do
/// peso em gramas do telegrama em quilos, aparo de ruído e fatiamento seguro.
/// </summary>
internal static class Telegrama
{
    // Peso até esse valor, em módulo, é tratado como zero.
    public const decimal ToleranciaZeroKg = 0.005M;

    /// <summary>
    /// Only the first digit run counts as grams; any '-' anywhere flips the sign. For example,
    /// "-01250" gives -1.25 kg.
    /// </summary>
    public static decimal PesoEmGramas(string texto)
    {
        if (string.IsNullOrEmpty(texto) || texto.Contains("NNN", StringComparison.Ordinal))
        {
            return 0;
        }

        var campos = ApenasDigitosOuEspaco(texto)
            .Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (campos.Length == 0)
        {
            return 0;
        }

        // Digits past decimal range make the parse fail, so the weight becomes zero.
        var peso = TentarConverter(campos[0], out var gramas) ? gramas / 1000M : 0;
        if (peso > 0 && texto.Contains('-'))
        {
            peso = -peso;
        }

        return AplicarToleranciaZero(peso, ToleranciaZeroKg);
    }

    /// <summary>
    /// The limit is inclusive: 0.005 with a tolerance of 0.005 becomes 0.
    /// </summary>
    public static decimal AplicarToleranciaZero(decimal peso, decimal tolerancia)
        => Math.Abs(peso) <= tolerancia ? 0 : peso;

    /// <summary>
    /// No sign, separator or space is accepted; the text must be plain digits.
    /// </summary>
    public static bool TentarConverter(string digitos, out decimal valor)
        => decimal.TryParse(digitos, NumberStyles.None, CultureInfo.InvariantCulture, out valor);

    public static string ApenasDigitos(string texto) => new(texto.Where(char.IsDigit).ToArray());

    public static string ApenasDigitosOuEspaco(string texto)
        => new(texto.Where(c => char.IsDigit(c) || c == ' ').ToArray());

    /// <summary>
    /// Returns empty when inicio is past the end and cuts the length to what is left; inicio must
    /// not be negative.
    /// </summary>
    public static string TrechoSeguro(string texto, int inicio, int tamanho)
        => inicio >= texto.Length
            ? string.Empty
            : texto.Substring(inicio, Math.Min(tamanho, texto.Length - inicio));
}
