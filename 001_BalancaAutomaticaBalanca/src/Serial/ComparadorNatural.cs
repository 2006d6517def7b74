/*
 * Orders port names by their non-digit prefix, case-insensitively, then by the trailing number as
 * an integer, so COM2 sorts before COM10.
 */
namespace BalancaAutomatica.Balanca.Serial;

/// <summary>Ordena COM1 a COM9 como 1, 2, ..., 9, 10, 20 e não como 1, 10, 2.</summary>
internal sealed class ComparadorNatural : IComparer<string>
{
    public static readonly ComparadorNatural Instancia = new();

    public int Compare(string? x, string? y)
    {
        var (prefixoX, numeroX) = Separar(x ?? string.Empty);
        var (prefixoY, numeroY) = Separar(y ?? string.Empty);
        var prefixo = string.Compare(prefixoX, prefixoY, StringComparison.OrdinalIgnoreCase);
        return prefixo == 0 ? numeroX.CompareTo(numeroY) : prefixo;
    }

    /// <summary>
    /// Names without trailing digits, or whose digits overflow int, keep the whole string as prefix
    /// with -1. So "COM" sorts before "COM1".
    /// </summary>
    private static (string Prefixo, int Numero) Separar(string porta)
    {
        var inicio = porta.Length;
        while (inicio > 0 && char.IsAsciiDigit(porta[inicio - 1])) inicio--;

        return int.TryParse(porta.AsSpan(inicio), System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture, out var numero)
            ? (porta[..inicio], numero)
            : (porta, -1);
    }
}
