/*
 * Validation and extraction both expect STX, a sign or space, and three space-padded numeric
 * fields of 5, 7 and 7 characters, then ETX. Only the sign and first field are read as the weight
 * in grams.
 */
namespace BalancaAutomatica.Balanca.Protocolos;

/// <summary>UPX Acqua 15 — telegrama FULL com tara, líquido e total após STX.</summary>
internal sealed class ProtocoloUpxAcqua15 : ProtocoloBase
{
    public ProtocoloUpxAcqua15() : base("upx-acqua-15", "UPX Acqua 15") { }

    public override bool IgnorarInstavelAposEstabilizar => true;

    protected override System.Text.RegularExpressions.Regex? Validacao => Padroes.ValidacaoUpxAcqua15();

    protected override (decimal PesoKg, bool Instavel) Interpretar(string texto)
    {
        var match = Padroes.UpxAcqua15().Match(texto);
        if (!match.Success)
        {
            // This happens for texts accepted only through NNN or III. The weight is zero, and
            // either marker sets the unstable flag.
            return (0, texto.Contains("III", StringComparison.Ordinal) || texto.Contains("NNN", StringComparison.Ordinal));
        }

        return (Telegrama.PesoEmGramas(match.Groups[1].Value), false);
    }
}
