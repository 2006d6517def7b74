/*
 * Scriban context that HTML-escapes values passed to Write and WriteAsync unless they are wrapped
 * in HtmlBruto, formats dates as dd/MM/yyyy HH:mm:ss in the renderer's culture, and treats null,
 * blank strings and empty collections as false in conditions. Both write paths go through Escapar,
 * which turns the value into text with ObjectToString before escaping it.
 */
using Scriban;
using Scriban.Parsing;
using Scriban.Runtime;

namespace BalancaAutomatica.Impressao.Templates;

/// <summary>Contexto com escape HTML automático.</summary>
internal sealed class ContextoTemplate : TemplateContext
{
    public override TemplateContext Write(SourceSpan span, object? textAsObject)
        => base.Write(span, Escapar(textAsObject));

    public override ValueTask<TemplateContext> WriteAsync(SourceSpan span, object? textAsObject)
        => base.WriteAsync(span, Escapar(textAsObject));

    public override string? ObjectToString(object? value, bool nested = false)
    {
        return value switch
        {
            DateTime data => data.ToString("dd/MM/yyyy HH:mm:ss", RenderizadorTemplate.Cultura),
            DateTimeOffset data => data.ToString("dd/MM/yyyy HH:mm:ss", RenderizadorTemplate.Cultura),
            HtmlBruto html => html.Html,
            _ => base.ObjectToString(value, nested) ?? string.Empty
        };
    }

    public override bool ToBool(SourceSpan span, object? value)
        => value switch
        {
            null => false,
            string texto => !string.IsNullOrWhiteSpace(texto),
            System.Collections.ICollection colecao => colecao.Count > 0,
            _ => base.ToBool(span, value)
        };

    /// <summary>
    /// Null stays null and HtmlBruto is unwrapped unescaped. Anything else is turned into text, so
    /// a date becomes its formatted form, and then escaped.
    /// </summary>
    private object? Escapar(object? valor)
        => valor switch
        {
            null => null,
            HtmlBruto html => html.Html,
            _ => RenderizadorTemplate.EscaparHtml(ObjectToString(valor))
        };
}
