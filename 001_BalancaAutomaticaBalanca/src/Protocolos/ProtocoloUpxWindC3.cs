/*
 * Tries three layouts in order: three numbers (weight, price per kilo, total), a signed five-digit
 * weight, and finally loose numeric fields. It falls back to Telegrama.PesoEmGramas when all of
 * them fail. Weights within 0.004 kg of zero become zero, a tighter threshold than Telegrama's
 * default.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace BalancaAutomatica.Balanca.Protocolos;

/// <summary>UPX Wind C3 — modos simples e PESO/VALOR/TOTAL, com tolerância de zero.</summary>
internal sealed class ProtocoloUpxWindC3 : ProtocoloBase
{
    // Peso até esse valor, em módulo, é tratado como zero.
    private const decimal ToleranciaZeroKg = 0.004M;

    public ProtocoloUpxWindC3() : base("upx-wind-c3", "UPX Wind C3") { }

    protected override System.Text.RegularExpressions.Regex? Validacao => Padroes.ValidacaoUpxWindC3();

    protected override (decimal PesoKg, bool Instavel) Interpretar(string texto)
    {
        // Instability comes only from the III marker, whichever layout is parsed.
        var instavel = texto.Contains("III", StringComparison.Ordinal);
        return TentarInterpretarFormatos(texto, out var peso)
            ? (Telegrama.AplicarToleranciaZero(peso, ToleranciaZeroKg), instavel)
            : (Telegrama.PesoEmGramas(texto), instavel);
    }

    private static bool TentarInterpretarFormatos(string texto, out decimal peso)
    {
        peso = default;
        // "X 1500 1200 0Y" gives 1500 g, 12.00 per kilo and 0.00 total, so ComSinal returns -1.5
        // kg.
        var match = Padroes.UpxWindC3PesoValorTotal().Match(texto);
        if (match.Success)
        {
            // An int overflow in any field abandons every layout and sends the text to the
            // PesoEmGramas fallback.
            if (!TentarInteiro(match.Groups[1].Value, out var gramas)
                || !TentarInteiro(match.Groups[2].Value, out var centavosQuilo)
                || !TentarInteiro(match.Groups[3].Value, out var centavosTotal))
            {
                return false;
            }

            peso = ComSinal(gramas / 1000M, centavosQuilo / 100M, centavosTotal / 100M);
            return true;
        }

        var simples = Padroes.UpxWindC3Simples().Match(texto);
        if (simples.Success)
        {
            // "X-01234Y" parses to -1234, which is -1.234 kg; the zero tolerance is applied later
            // in Interpretar.
            if (!decimal.TryParse(simples.Groups[1].Value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var digitos))
            {
                return false;
            }

            peso = digitos / 1000M;
            return true;
        }

        // Fields contain only digits here, so a conversion fails only on overflow. With fewer than
        // four fields this still returns true and the weight stays zero.
        var campos = Telegrama.ApenasDigitosOuEspaco(texto).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var valores = new decimal[campos.Length];
        for (var i = 0; i < campos.Length; i++)
        {
            if (!Telegrama.TentarConverter(campos[i], out valores[i]))
            {
                return false;
            }
        }

        if (valores.Length >= 4)
        {
            peso = ComSinal(valores[0] / 1000M, valores[1] / 100M, valores[2] / 100M);
        }

        return true;
    }

    private static decimal ComSinal(decimal peso, decimal valorQuilo, decimal total)
    {
        peso = Telegrama.AplicarToleranciaZero(peso, ToleranciaZeroKg);
        // A nonzero price per kilo with a zero total makes the weight negative.
        return valorQuilo != 0 && total == 0 ? -peso : peso;
    }

    private static bool TentarInteiro(string digitos, out int valor)
        => int.TryParse(digitos, NumberStyles.None, CultureInfo.InvariantCulture, out valor);
}
