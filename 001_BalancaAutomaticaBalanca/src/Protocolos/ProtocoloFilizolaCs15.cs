/*
 * A single regex both validates the telegram and captures an optional minus plus five digits in
 * grams. For example, "AB-01234CD" captures "-01234", which gives -1.234 kg.
 */
namespace BalancaAutomatica.Balanca.Protocolos;

/// <summary>Filizola CS-15 — peso em gramas no telegrama numérico.</summary>
internal sealed class ProtocoloFilizolaCs15 : ProtocoloBase
{
    public ProtocoloFilizolaCs15() : base("filizola-cs-15", "Filizola CS-15") { }

    protected override System.Text.RegularExpressions.Regex? Validacao => Padroes.FilizolaCs15();

    protected override (decimal PesoKg, bool Instavel) Interpretar(string texto)
    {
        var match = Padroes.FilizolaCs15().Match(texto);
        return match.Success ? (Telegrama.PesoEmGramas(match.Groups[1].Value), false) : (0, false);
    }
}
