/*
 * Renders templates into documents through IServicoImpressao and checks the blocks produced:
 * centred and tabled text padded to the column count, separators, blank lines and barcodes. It
 * also checks how values are escaped, Portuguese number and date formatting, and the line and
 * column reported by template errors. Each render uses a fresh container from Apoio, with 32
 * columns unless a test asks for more.
 */
using BalancaAutomatica.Impressao.Documento;
using BalancaAutomatica.Impressao.Excecoes;
using BalancaAutomatica.Impressao.Partes;
using BalancaAutomatica.Impressao.Servico;
using BalancaAutomatica.Impressao.Templates;
using Microsoft.Extensions.DependencyInjection;

namespace BalancaAutomatica.Testes.Impressao;

public sealed class RenderizacaoTestes : IDisposable
{
    private readonly Apoio _apoio = new();

    private DocumentoImpressao Renderizar(string template, object dados, int colunas = 32)
    {
        using var servicos = _apoio.Servicos();
        return servicos.GetRequiredService<IServicoImpressao>().Renderizar(new ParteImpressao(template, dados), colunas);
    }

    [Fact]
    public void TemplateViraODocumentoEsperado()
    {
        var documento = Renderizar(
            "<p bold text-center>{{ nome }}</p><table><tr><td>Peso</td><td text-right>{{ numero peso 3 }}</td></tr></table>" +
            "<hr/><br/><p>a<br/>b</p><bar-code type=\"ean13\">789123456789</bar-code>",
            new { Nome = "Sabor", Peso = 1.5m });

        // At 32 columns, "Sabor" leaves 27 spaces of padding, split as 13 before and 14 after. The
        // table's three border characters leave 29 columns for the cells, split into 15 and 14.
        Assert.Collection(documento.Blocos,
            b => Assert.Equal(["             Sabor              "], Assert.IsType<BlocoTexto>(b).Linhas),
            b => Assert.Equal(["+---------------+--------------+", "|Peso           |         1,500|", "+---------------+--------------+"], Assert.IsType<BlocoTexto>(b).Linhas),
            b => Assert.Equal(new BlocoSeparador('-', 32, EstiloTexto.Padrao), b),
            b => Assert.Equal(new BlocoLinhaEmBranco(), b),
            b => Assert.Equal(["a                               ", "b                               "], Assert.IsType<BlocoTexto>(b).Linhas),
            b => Assert.Equal(new BlocoCodigoBarras(TipoCodigoBarras.Ean13, "789123456789"), b));
        Assert.True(Assert.IsType<BlocoTexto>(documento.Blocos[0]).Estilo.Negrito);
        // The plain text drops trailing padding, draws the barcode as bars, and labels it with the
        // twelve digits and the symbology name.
        Assert.Equal(
            "             Sabor\n+---------------+--------------+\n|Peso           |         1,500|\n+---------------+--------------+\n" +
            "--------------------------------\n\na\nb\n   ||||| ||| || ||||| || |||\n     789123456789 (EAN-13)\n",
            documento.ParaTextoPlano().ReplaceLineEndings("\n"));
    }

    [Fact]
    public void ValoresSaemEscapadosSalvoBruto()
    {
        // A value inside a paragraph stays literal text. The bruto function inserts it as markup
        // instead, so "<hr/>" becomes a separator block.
        var escapado = Renderizar("<p>{{ texto }}</p>", new { Texto = "<hr/> & R$" });
        var bruto = Renderizar("<p>x</p>{{ bruto texto }}", new { Texto = "<hr/>" });

        Assert.Equal("<hr/> & R$", Assert.IsType<BlocoTexto>(Assert.Single(escapado.Blocos)).Linhas[0].TrimEnd());
        Assert.IsType<BlocoSeparador>(bruto.Blocos[^1]);
    }

    [Fact]
    public void FuncoesFormatamEmPortugues()
    {
        // Uses 48 columns so the whole formatted line fits on one row.
        var documento = Renderizar("<p>{{ moeda 1234.5 }} {{ numero 2.5 1 }} {{ data }}</p>", new { Data = new DateTime(2026, 3, 5, 14, 7, 9) }, 48);

        // Output uses Brazilian formats: a thousands dot and decimal comma, two places for moeda,
        // the requested number of decimals for numero, and dd/MM/yyyy HH:mm:ss for dates.
        Assert.Equal("R$ 1.234,50 2,5 05/03/2026 14:07:09", Assert.IsType<BlocoTexto>(documento.Blocos[0]).Linhas[0].TrimEnd());
    }

    [Fact]
    public void ErroDeTemplateTrazLinhaEColuna()
    {
        var sintaxe = Assert.Throws<ExcecaoTemplate>(() => Renderizar("<p>ok</p>\n{{ for }}", new { }));
        var execucao = Assert.Throws<ExcecaoTemplate>(() => Renderizar("<p>\n  {{ numero 1 2 3 }}</p>", new { }));

        Assert.Equal(2, sintaxe.Linha);
        Assert.NotNull(sintaxe.Coluna);
        Assert.StartsWith("Erro no template: Linha 2", sintaxe.Message);
        Assert.Equal((2, 6), (execucao.Linha, execucao.Coluna));
        // Validar returns the parse errors without rendering, and an empty list when the template
        // parses.
        Assert.NotEmpty(RenderizadorTemplate.Validar("{{ end }}"));
        Assert.Empty(RenderizadorTemplate.Validar("<p>{{ nome }}</p>"));
    }

    public void Dispose() => _apoio.Dispose();
}
