using System.Text.RegularExpressions;
using AngleSharp;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using BalancaAutomatica.Impressao.Documento;

namespace BalancaAutomatica.Impressao.Layout;

/// <summary>
/// Interpreta o documento HTML do template do cupom nos padrões da extensão POS:
/// parágrafos e tabelas viram grades com borda configurável.
/// </summary>
/// <remarks>
/// <br/>• <b>p</b> → grade 1×1 (sem borda, alinhada à esquerda por padrão) reproduzindo o texto do parágrafo;
/// <c>br</c> dentro dele quebra a linha.
/// <br/>• <b>table</b> → cada tabela vira uma grade, com uma linha para cada linha da tabela e uma coluna para
/// cada célula da primeira linha. Por padrão, todas as bordas. Dentro das células o texto é contínuo.
/// <br/>• <b>br</b> → linha em branco.
/// <br/>• <b>hr</b> → linha inteira de um caractere (atributo <c>pad-value</c>, padrão <c>-</c>).
/// <br/>• <b>logo</b> → imagem monocromática; <b>bar-code</b> → código de barras.
/// <para>Atributos com o nome de um estilo de borda (p.ex. <c>all-borders</c>) são aplicados à grade.</para>
/// </remarks>
public static partial class MotorLayout
{
    static readonly HtmlParserOptions OpcoesParser = new()
    {
        // Garante que tags customizadas (não-HTML, como `<logo>` e `<bar-code>`)
        // sejam parseadas como elementos normais.
        IsAcceptingCustomElementsEverywhere = true
    };

    /// <summary>
    /// Converte o HTML do template em um documento de impressão.
    /// </summary>
    /// <param name="html">Template do cupom no dialeto da extensão POS (grades com borda).</param>
    /// <param name="colunasFonteNormal">Largura, em colunas, da fonte normal do cupom (mínimo 1).</param>
    /// <param name="logo">Imagem monocromática do logotipo, ou <c>null</c> para omiti-lo.</param>
    /// <param name="tipoCodigoBarras">Simbologia dos elementos <c>bar-code</c> sem tipo explícito.</param>
    /// <returns>O documento pronto para imprimir.</returns>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="colunasFonteNormal"/> menor que 1.</exception>
    public static DocumentoImpressao Montar(string html, int colunasFonteNormal, byte[]? logo = null,
        TipoCodigoBarras tipoCodigoBarras = TipoCodigoBarras.Ean13)
    {
        ArgumentOutOfRangeException.ThrowIfLessThan(colunasFonteNormal, 1);

        // Wrapping the template in a full document puts its blocks directly under body;
        // self-closing tags are expanded first so that content after them is not swallowed.
        var documento = Analisar($"<!DOCTYPE html><html><body>{FecharTagsAutoFechadas(html ?? string.Empty)}</body></html>");
        var montador = new MontadorLayout(colunasFonteNormal, logo, tipoCodigoBarras);
        // Only the children of body are processed; anything the parser moves into head is not
        // printed.
        if (documento.Body is not null) montador.ProcessarFilhos(documento.Body);
        return new DocumentoImpressao(colunasFonteNormal, montador.Blocos);
    }

    /// <summary>
    /// The fallback parser drops the custom element option, so the tree it gives may differ for
    /// custom tags.
    /// </summary>
    static IHtmlDocument Analisar(string html)
    {
        // Se o parser com as opções customizadas falhar com NullReferenceException,
        // refazemos o parse sem elas.
        try
        {
            return new HtmlParser(OpcoesParser).ParseDocument(html);
        }
        catch (NullReferenceException)
        {
            return new HtmlParser().ParseDocument(html);
        }
    }

    /// <summary>
    /// Normaliza tags XML auto-fechadas (<c>&lt;tag attrs/&gt;</c>) para a forma explícita
    /// (<c>&lt;tag attrs&gt;&lt;/tag&gt;</c>), preservando os atributos da tag.
    /// </summary>
    /// <remarks>
    /// O parser HTML5 não trata o auto-fechamento de tags não-void (como <c>&lt;logo/&gt;</c>);
    /// sem essa normalização, o conteúdo seguinte viraria filho da tag customizada.
    /// As tags void do HTML ficam como estão.
    /// </remarks>
    internal static string FecharTagsAutoFechadas(string html) =>
        TagAutoFechada().Replace(html, m =>
            $"<{m.Groups["nome"].Value}{m.Groups["atributos"].Value}></{m.Groups["nome"].Value}>");

    /// <summary>
    /// The lookahead skips HTML void tags. The attributes must begin with whitespace, so
    /// "&lt;logo/&gt;" and "&lt;logo a=1/&gt;" both match. "[^&lt;&gt;]" stops a match from
    /// crossing into another tag; a "&gt;" inside an attribute value prevents the match.
    /// </summary>
    [GeneratedRegex(@"<(?!(?:area|base|br|col|embed|hr|img|input|link|meta|source|track|wbr)\b)(?<nome>[a-zA-Z][\w:-]*)(?<atributos>\s[^<>]*?)?\s*/>", RegexOptions.CultureInvariant)]
    private static partial Regex TagAutoFechada();

    /// <summary>
    /// Matches any run of whitespace, which lets callers remove or collapse it.
    /// </summary>
    [GeneratedRegex(@"\s+")]
    internal static partial Regex Espacos();
}
