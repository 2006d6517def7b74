/*
 * Loads the built-in comanda models, complement examples, report templates, price list, print test
 * page and language manual from embedded resources under a fixed prefix. Each static property
 * reads its resource once when the class is initialised. A missing resource throws
 * InvalidOperationException, which surfaces as a type initialization failure on first use. Ordem
 * gives a title's position in ModelosComanda for sorting.
 */
using System.Text;

namespace BalancaAutomatica.Impressao.Templates;

/// <summary>Recurso embutido exibível na aplicação.</summary>
public sealed record TemplatePadrao(string Titulo, string Conteudo);

/// <summary>Modelos visuais de comanda embutidos no aplicativo.</summary>
public static class TemplatesPadrao
{
    /// <summary>Posição explícita na vitrine; desconhecido (int.MaxValue) desce para o final.</summary>
    public static int Ordem(string titulo)
    {
        // Titles compare case-insensitively. For example, "modelo 06 - valor em destaque" returns
        // 1 because that model is second in the list.
        for (var i = 0; i < ModelosComanda.Count; i++)
            if (string.Equals(ModelosComanda[i].Titulo, titulo, StringComparison.OrdinalIgnoreCase)) return i;
        return int.MaxValue;
    }

    /// <summary>
    /// The number is zero-padded to two digits in both the title and the resource name. Modelo(6,
    /// ...) is titled "Modelo 06 - ..." and reads Padrao.Comanda.Modelo06.html.
    /// </summary>
    private static TemplatePadrao Modelo(int numero, string nome)
        => new($"Modelo {numero:00} - {nome}", Ler($"Padrao.Comanda.Modelo{numero:00}.html"));

    private const string Prefixo = "BalancaAutomatica.Impressao.Templates.";

    private static string Ler(string nome)
    {
        // The full resource name is the prefix plus the relative name, e.g.
        // BalancaAutomatica.Impressao.Templates.LINGUAGEM.md, and must match exactly.
        using var recurso = typeof(TemplatesPadrao).Assembly.GetManifestResourceStream(Prefixo + nome)
            ?? throw new InvalidOperationException("Recurso embutido não encontrado: " + Prefixo + nome);
        // Resources are decoded as UTF-8, which keeps accented text intact.
        using var leitor = new StreamReader(recurso, Encoding.UTF8);
        return leitor.ReadToEnd();
    }

    /// <summary>Coleção retorna a cópia lida do recurso embutido.</summary>
    public static IReadOnlyList<TemplatePadrao> ModelosComanda { get; } =
    [
        Modelo(1, "Clássico"),
        Modelo(6, "Valor em destaque"),
        Modelo(7, "Extrato de conferência"),
        Modelo(8, "Compacto"),
        Modelo(9, "Número em destaque"),
        Modelo(10, "Extras para marcar"),
        Modelo(11, "Nome do cliente"),
        Modelo(12, "Minimalista")
    ];

    /// <summary>Modelos de complemento.</summary>
    public static IReadOnlyList<ComplementoPadrao> Complementos { get; } =
    [
        new("Exemplo de parágrafos", 1, Ler("Padrao.Complementos.Complemento01.html"), false),
        new("Exemplo de texto longo", 2, Ler("Padrao.Complementos.Complemento02.html"), false),
        new("Exemplo de código de barras", 3, Ler("Padrao.Complementos.Complemento03.html"), false),
        new("Exemplo de tabela", 4, Ler("Padrao.Complementos.Complemento04.html"), false),
        new("Exemplo de propaganda", 5, Ler("Padrao.Complementos.Complemento05.html"), false)
    ];

    public static string RelatorioDiario { get; } = Ler("Padrao.Relatorios.RelatorioDiario.html");

    public static string RelatorioFaturamento { get; } = Ler("Padrao.Relatorios.RelatorioFaturamento.html");

    public static string RelatorioFluxoPesagens { get; } = Ler("Padrao.Relatorios.RelatorioFluxoPesagens.html");

    public static string RelatorioListagemPesagens { get; } = Ler("Padrao.Relatorios.RelatorioListagemPesagens.html");

    public static string RelatorioVendaPorPreco { get; } = Ler("Padrao.Relatorios.RelatorioVendaPorPreco.html");

    public static string ListaPrecos { get; } = Ler("Padrao.ListaPrecos.html");

    public static string TesteImpressao { get; } = Ler("Padrao.TesteImpressao.html");

    /// <summary>Manual da linguagem de templates.</summary>
    public static string DocumentacaoLinguagem { get; } = Ler("LINGUAGEM.md");
}
