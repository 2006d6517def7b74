using System.Text.RegularExpressions;

namespace BalancaAutomatica.Balanca.Protocolos;

/// <summary>
/// Família de balanças com resposta textual em gramas (Toledo, Elgin, Novatron):
/// o peso é o primeiro número do telegrama.
/// </summary>
internal sealed class ProtocoloTextoSimples : ProtocoloBase
{
    private readonly Regex validacao;
    private readonly bool respostaVazia;

    /// <summary>
    /// An empty-reply flag lets a blank answer count as valid, and it then reads as zero.
    /// </summary>
    public ProtocoloTextoSimples(string id, string nome, Regex validacao, bool aceitaRespostaVazia = false)
        : base(id, nome)
    {
        this.validacao = validacao;
        respostaVazia = aceitaRespostaVazia;
    }

    public override bool AceitaRespostaVazia => respostaVazia;

    protected override Regex Validacao => validacao;

    /// <summary>
    /// "SSS" marks overload and is checked before validation.
    /// </summary>
    protected override bool IndicaSobrecarga(string texto)
        => texto.Contains("SSS", StringComparison.Ordinal);

    /// <summary>
    /// The first number is read as grams; "III" anywhere marks the reading as unstable.
    /// </summary>
    protected override (decimal PesoKg, bool Instavel) Interpretar(string texto)
        => (Telegrama.PesoEmGramas(texto), texto.Contains("III", StringComparison.Ordinal));
}
