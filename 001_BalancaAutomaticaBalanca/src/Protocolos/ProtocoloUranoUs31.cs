namespace BalancaAutomatica.Balanca.Protocolos;

/// <summary>Urano US-31/2 POP-S — peso após espaço e número de dois algarismos.</summary>
internal sealed class ProtocoloUranoUs31 : ProtocoloBase
{
    public ProtocoloUranoUs31() : base("urano-us-31-2-pop-s", "Urano US 31/2 POP-S") { }

    protected override System.Text.RegularExpressions.Regex? Validacao => Padroes.ValidacaoUranoUs31();

    protected override (decimal PesoKg, bool Instavel) Interpretar(string texto)
    {
        var match = Padroes.UranoUs31().Match(texto);
        if (!match.Success)
        {
            // With no match, "III" or "NNN" marks the reading unstable with zero weight.
            return (0, texto.Contains("III", StringComparison.Ordinal) || texto.Contains("NNN", StringComparison.Ordinal));
        }

        // Group 1 keeps the leading space or minus; the dot is dropped, so "-12.345" gives 12345 g,
        // read as -12.345 kg.
        return (Telegrama.PesoEmGramas(match.Groups[1].Value), false);
    }
}
