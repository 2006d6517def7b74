/*
 * Asks for the weight with 'P' instead of the default request, and reads it from "PESO nn,nnn kg".
 * A NEG. marker yields zero and marks the reading negative.
 */
namespace BalancaAutomatica.Balanca.Protocolos;

/// <summary>Magna LPCR 20 — solicitação pelo comando P, peso no texto "PESO nn,nnn kg".</summary>
internal sealed class ProtocoloMagnaLpcr20 : ProtocoloBase
{
    private static readonly byte[] ComandoP = [(byte)'P'];

    public ProtocoloMagnaLpcr20() : base("magna-lpcr-20", "Magna LPCR 20") { }

    public override ReadOnlyMemory<byte> ComandoSolicitacao => ComandoP;

    protected override System.Text.RegularExpressions.Regex? Validacao => Padroes.ValidacaoMagnaLpcr20();

    protected override (decimal PesoKg, bool Instavel) Interpretar(string texto)
    {
        if (string.IsNullOrEmpty(texto) || texto.Contains("NEG.", StringComparison.Ordinal))
        {
            return (0, false);
        }

        var match = Padroes.MagnaPeso().Match(texto);
        // "PESO 12,345 kg" captures "12,345", which is stripped to 12345 g, or 12.345 kg. If the
        // pattern fails but PESO appears, every digit in the whole text is used.
        return match.Success
            ? (Gramas(match.Groups[1].Value), false)
            : (texto.Contains("PESO", StringComparison.Ordinal) ? Gramas(texto) : 0, false);
    }

    /// <summary>
    /// NEG. makes the reading negative even though Interpretar returned zero for it.
    /// </summary>
    protected override bool EhNegativo(string texto, decimal peso)
        => base.EhNegativo(texto, peso) || texto.Contains("NEG.", StringComparison.Ordinal);

    private static decimal Gramas(string texto)
        => Telegrama.TentarConverter(Telegrama.ApenasDigitos(texto), out var gramas)
            ? gramas / 1000M
            : 0;
}
