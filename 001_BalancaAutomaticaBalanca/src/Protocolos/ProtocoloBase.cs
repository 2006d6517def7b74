/*
 * Gives every scale protocol the same parse pipeline in TentarInterpretar. It pre-processes the
 * text, checks for overload, then validates, calls the subclass's Interpretar and finally decides
 * the sign. Subclasses supply the validation regex and the weight extraction. They may override
 * the request command, the pre-processing, overload detection, negative detection and whether an
 * empty response is accepted.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using BalancaAutomatica.Balanca;

namespace BalancaAutomatica.Balanca.Protocolos;

/// <summary>
/// Base dos adaptadores de protocolo: a estrutura da análise (filtrar, extrair,
/// converter) é comum; marca, telegramas e regras ficam em cada protocolo.
/// </summary>
internal abstract class ProtocoloBase : IProtocoloBalanca
{
    /// <summary>
    /// Default request command sent by protocols that do not override ComandoSolicitacao.
    /// </summary>
    protected static readonly byte[] Enq = [0x05];

    protected ProtocoloBase(string id, string nome)
    {
        Id = id;
        Nome = nome;
    }

    /// <summary>Validação própria do protocolo; nulo quando a resposta confirmada basta.</summary>
    protected abstract Regex? Validacao { get; }

    protected abstract (decimal PesoKg, bool Instavel) Interpretar(string texto);

    internal bool PossuiValidacaoPropria => Validacao is not null;

    public string Id { get; }

    public string Nome { get; }

    public virtual ReadOnlyMemory<byte> ComandoSolicitacao => Enq;

    public virtual bool IgnorarInstavelAposEstabilizar => false;

    public virtual bool AceitaRespostaVazia => false;

    public bool TentarInterpretar(string resposta, [NotNullWhen(true)] out LeituraBalanca? leitura)
    {
        leitura = null;
        if (resposta is null)
        {
            return false;
        }

        // Overload and validation both see the pre-processed text, which by default has every '?'
        // removed.
        var texto = PreProcessar(resposta);
        if (IndicaSobrecarga(texto))
        {
            // An overload reading carries zero weight and is neither unstable nor negative; it
            // keeps the raw response.
            leitura = new LeituraBalanca(0, false, false, resposta) { Sobrecarga = true };
            return true;
        }

        if (!EhValida(texto))
        {
            return false;
        }

        var (peso, instavel) = Interpretar(texto);
        // The reading keeps the original response, not the pre-processed text, while the sign
        // check looks at the pre-processed text.
        leitura = new LeituraBalanca(peso, instavel, EhNegativo(texto, peso), resposta);
        return true;
    }

    /// <summary>Ajuste do texto antes da validação; o padrão remove a interrogação.</summary>
    protected virtual string PreProcessar(string resposta)
        => resposta.Replace("?", string.Empty, StringComparison.Ordinal);

    protected virtual bool IndicaSobrecarga(string texto) => false;

    protected virtual bool EhNegativo(string texto, decimal peso)
        => peso < 0 || texto.Contains("NNN", StringComparison.Ordinal);

    public override string ToString() => Nome;

    private bool EhValida(string texto)
    {
        // Texts with NNN or III pass before any regex, so Interpretar must cope with telegrams
        // that its own pattern does not match.
        if (texto.Contains("NNN", StringComparison.Ordinal)
            || texto.Contains("III", StringComparison.Ordinal))
        {
            return true;
        }

        if (AceitaRespostaVazia && string.IsNullOrWhiteSpace(texto))
        {
            return true;
        }

        // The protocol's regex decides when it exists; otherwise the generic check applies.
        return Validacao?.IsMatch(texto) ?? ValidacaoGenerica(texto);
    }

    /// <summary>
    /// Rejects null or empty text, any text containing ';', and text with no letter or digit. For
    /// example, "  --  " fails.
    /// </summary>
    private static bool ValidacaoGenerica(string texto)
        => !string.IsNullOrEmpty(texto)
           && !texto.Contains(';')
           && texto.Trim().Any(c => char.IsLetter(c) || char.IsDigit(c));
}
