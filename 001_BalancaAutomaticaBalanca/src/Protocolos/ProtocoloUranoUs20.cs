/*
 * Parses the Urano US 20/2 in three forms: STX plus five digits plus ETX, a clean "PESO L:" or
 * escape-prefixed text, and noisy text. Noisy text holds repeated fragments like "1,?34 kg" with
 * '?' in place of characters. RespostaConfirmada and DeveReenviarComando judge the text
 * accumulated so far. RemoverRuidos rebuilds noisy text into the clean "PESO L:" form, both for
 * confirmation and before parsing.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace BalancaAutomatica.Balanca.Protocolos;

/// <summary>
/// Urano US 20/2 POP-S: resposta com ruído intercalado nos caracteres
/// do peso e modo STX/ETX.
/// </summary>
internal sealed class ProtocoloUranoUs20 : ProtocoloBase, IProtocoloAcumulativo
{
    private const string MarcadorPesoLiquido = "PESO L:";

    public ProtocoloUranoUs20() : base("urano-us-20-2-pop-s", "Urano US 20/2 POP-S") { }

    protected override System.Text.RegularExpressions.Regex? Validacao => Padroes.ValidacaoUranoUs20();

    /// <summary>
    /// An empty or whitespace response is accepted and Interpretar returns zero for it.
    /// </summary>
    public override bool AceitaRespostaVazia => true;

    public bool RespostaConfirmada(string acumulado)
        => Padroes.UranoLimpo().IsMatch(RemoverRuidos(acumulado))
           || Padroes.UranoBasico().IsMatch(acumulado);

    /// <summary>
    /// Any noisy fragment in the accumulated text asks for the command to be sent again.
    /// </summary>
    public bool DeveReenviarComando(string acumulado) => Padroes.UranoComRuidos().IsMatch(acumulado);

    protected override string PreProcessar(string resposta)
    {
        var limpo = RemoverRuidos(resposta);
        // Unlike the base pre-processing, '?' is kept unless the rebuilt text matches the clean
        // form.
        return Padroes.UranoLimpo().IsMatch(limpo) ? limpo : resposta;
    }

    protected override (decimal PesoKg, bool Instavel) Interpretar(string texto)
    {
        if (string.IsNullOrWhiteSpace(texto))
        {
            return (0, false);
        }

        if (Padroes.UranoBasico().IsMatch(texto))
        {
            return (Telegrama.PesoEmGramas(texto), false);
        }

        return (texto.Contains(MarcadorPesoLiquido, StringComparison.Ordinal) ? PesoLiquido(texto) : Peso(texto), false);
    }

    internal static string RemoverRuidos(string texto)
    {
        var matches = Padroes.UranoComRuidos().Matches(texto);
        // At least three noisy fragments are needed before any rebuild is tried.
        if (matches.Count < 3)
        {
            return texto;
        }

        // A cada ruído completa o próximo caractere do peso que ainda não saiu.
        var peso = new char[4];
        // Each slot keeps the first digit seen across fragments. Slot 0 reads position 0, and
        // slots 1–3 read positions 2–4, skipping the separator. For example, "1,?34 kg" then
        // "?,2?4 kg" fill 1, 2, 3, 4, which becomes "PESO L:  1.234kg".
        foreach (Match match in matches)
        {
            for (var i = 0; i < peso.Length; i++)
            {
                if (!char.IsDigit(peso[i]))
                    peso[i] = match.Value[i == 0 ? 0 : i + 1];
            }
        }

        // If any slot is still not a digit, the original text is returned unchanged.
        return peso.All(char.IsDigit)
            ? $"PESO L:  {peso[0]}.{peso[1]}{peso[2]}{peso[3]}kg                      "
            : texto;
    }

    private static decimal PesoLiquido(string texto)
    {
        // Reads at most ten characters after the marker, keeping digits and '-'. For example, "
        // 1.234kg" becomes "1234", which is 1.234 kg.
        var inicio = texto.IndexOf(MarcadorPesoLiquido, StringComparison.Ordinal)
                     + MarcadorPesoLiquido.Length;
        var trecho = new string(Telegrama.TrechoSeguro(texto, inicio, 10)
            .Where(c => c is >= '0' and <= '9' or '-')
            .ToArray());
        return decimal.TryParse(trecho, NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign, CultureInfo.InvariantCulture, out var peso)
            ? peso / 1000M
            : 0;
    }

    private static decimal Peso(string texto)
    {
        // Commas become dots so "1,234 kg" matches; the captured digits are grams.
        var match = Padroes.UranoPeso().Match(texto.Replace(',', '.'));
        return match.Success && Telegrama.TentarConverter(Telegrama.ApenasDigitos(match.Groups[1].Value), out var gramas)
            ? gramas / 1000M
            : 0;
    }
}
