/*
 * Validation needs a non-digit and then six digits at the start of the telegram. The first
 * six-digit run is then read as grams into kilograms, and the reading is never flagged unstable.
 */
namespace BalancaAutomatica.Balanca.Protocolos;

/// <summary>Balmak Elco-15b — peso em gramas no telegrama numérico.</summary>
internal sealed class ProtocoloBalmakElco15B : ProtocoloBase
{
    public ProtocoloBalmakElco15B() : base("balmak-elco-15b", "Balmak Elco-15b") { }

    protected override System.Text.RegularExpressions.Regex? Validacao
        => Padroes.ValidacaoBalmakElco15B();

    protected override (decimal PesoKg, bool Instavel) Interpretar(string texto)
    {
        var match = Padroes.BalmakElco15B().Match(texto);
        return match.Success ? (Telegrama.PesoEmGramas(match.Groups[1].Value), false) : (0, false);
    }
}
