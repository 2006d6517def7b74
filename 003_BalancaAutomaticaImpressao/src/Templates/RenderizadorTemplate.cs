/*
 * Parses, caches and renders Scriban templates. Validar only reports parse errors. Renderizar
 * parses through a bounded cache shared by all threads and keyed by the full template text. It
 * builds a fresh ContextoTemplate with the helper functions and the caller's data as globals, then
 * renders with pt-BR as the thread's current culture. Parse and runtime failures become
 * ExcecaoTemplate entries with 1-based line and column when a position is known.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using BalancaAutomatica.Impressao.Excecoes;
using Scriban;
using Scriban.Parsing;
using Scriban.Runtime;
using Scriban.Syntax;

namespace BalancaAutomatica.Impressao.Templates;

/// <summary>Compila e renderiza templates Scriban controlados pela aplicação.</summary>
public static class RenderizadorTemplate
{
    /// <summary>
    /// When 64 templates are cached, the whole cache is cleared before adding the next one; no
    /// single entry is evicted.
    /// </summary>
    private const int LimiteCache = 64;
    private static readonly ConcurrentDictionary<string, Template> Cache = new();

    public static CultureInfo Cultura => FuncoesTemplate.Cultura;

    public static IReadOnlyList<ErroTemplate> Validar(string template)
    {
        var analisado = Template.Parse(template ?? string.Empty);
        return !analisado.HasErrors
            ? []
            : Erros(analisado.Messages);
    }

    public static string Renderizar(string template, object? dados)
    {
        var compilado = Analisar(template ?? string.Empty);
        var contexto = CriarContexto(dados);
        // The thread culture is switched to pt-BR only for the render and restored in finally.
        // Formatting that does not go through the context then also uses pt-BR.
        var culturaAnterior = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = Cultura;
            return compilado.Render(contexto);
        }
        catch (ScriptRuntimeException excecao)
        {
            var posicao = excecao.Span.Start;
            throw new ExcecaoTemplate([new ErroTemplate(posicao.Line + 1, posicao.Column + 1, excecao.OriginalMessage)], excecao);
        }
        catch (Exception excecao) when (excecao is not ExcecaoImpressao)
        {
            throw new ExcecaoTemplate([new ErroTemplate(null, null, excecao.Message)], excecao);
        }
        finally
        {
            CultureInfo.CurrentCulture = culturaAnterior;
        }
    }

    private static Template Analisar(string template)
    {
        if (Cache.TryGetValue(template, out var cacheado)) return cacheado;
        var compilado = Template.Parse(template);
        // Templates with errors are never cached, so each call parses them again and throws again.
        if (compilado.HasErrors)
            throw new ExcecaoTemplate(Erros(compilado.Messages), null);
        if (Cache.Count >= LimiteCache) Cache.Clear();
        Cache[template] = compilado;
        return compilado;
    }

    private static List<ErroTemplate> Erros(LogMessageBag mensagens)
        => mensagens.Where(m => m.Type == ParserMessageType.Error)
            .Select(m => new ErroTemplate(m.Span.Start.Line + 1, m.Span.Start.Column + 1, m.Message))
            .ToList();

    /// <summary>
    /// Relaxed member and target access plus the null indexer let templates read missing members or
    /// index null without runtime errors. Loops are capped at 100000 iterations.
    /// </summary>
    private static ContextoTemplate CriarContexto(object? dados)
    {
        var contexto = new ContextoTemplate
        {
            MemberRenamer = StandardMemberRenamer.Default,
            EnableRelaxedMemberAccess = true,
            EnableRelaxedTargetAccess = true,
            EnableNullIndexer = true,
            LoopLimit = 100000,
            StrictVariables = false
        };
        contexto.PushCulture(Cultura);

        var funcoes = new ScriptObject();
        funcoes.Import(typeof(FuncoesTemplate));
        // Functions are pushed before the data globals, so a data value with the same name as a
        // function takes precedence over it.
        contexto.PushGlobal(funcoes);

        var variaveis = new ScriptObject();
        if (dados is not null)
        {
            switch (dados)
            {
                // An IScriptObject is copied member by member, with each value read through this
                // context.
                case IScriptObject objetoScript:
                    foreach (var nome in objetoScript.GetMembers())
                    {
                        if (objetoScript.TryGetValue(contexto, default, nome, out var valor))
                            variaveis[nome] = valor;
                    }
                    break;
                // Dictionary keys go through the same renamer used for imported members, so
                // templates use one naming style for both.
                case IDictionary dicionario:
                    foreach (DictionaryEntry par in dicionario)
                        variaveis[StandardMemberRenamer.Rename(par.Key.ToString() ?? string.Empty)] = par.Value;
                    break;
                // Any other object has its members imported by Scriban.
                default:
                    variaveis.Import(dados);
                    break;
            }
        }
        contexto.PushGlobal(variaveis);
        return contexto;
    }

    internal static string EscaparHtml(string? texto)
    {
        // With no special character present, the text comes back as is and null becomes empty.
        // Otherwise each character is mapped, so a<b becomes a&lt;b.
        if (string.IsNullOrEmpty(texto) || texto.AsSpan().IndexOfAny("&<>\"") < 0) return texto ?? string.Empty;
        var saida = new StringBuilder(texto.Length + 16);
        foreach (var caractere in texto)
            saida.Append(caractere switch
            {
                '&' => "&amp;",
                '<' => "&lt;",
                '>' => "&gt;",
                '"' => "&quot;",
                _ => caractere.ToString()
            });
        return saida.ToString();
    }
}
