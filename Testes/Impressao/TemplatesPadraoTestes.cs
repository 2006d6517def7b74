/*
 * Renders every built-in template with sample data through the print service, at 48 and 32
 * columns, and checks the plain text for key numbers. The Texto helper checks the width of every
 * text line before converting to plain text. Regras counts table border rows, so each report can
 * be held to a single table. Comanda models, complements, reports, the price list and the print
 * test each get their own data classes, and the derived figures they show are traced in the
 * assertions.
 */
using BalancaAutomatica.Impressao.Dados;
using BalancaAutomatica.Impressao.Dados.Comanda;
using BalancaAutomatica.Impressao.Dados.Relatorios;
using BalancaAutomatica.Impressao.Documento;
using BalancaAutomatica.Impressao.Partes;
using BalancaAutomatica.Impressao.Servico;
using BalancaAutomatica.Impressao.Templates;
using Microsoft.Extensions.DependencyInjection;

namespace BalancaAutomatica.Testes.Impressao;

public sealed class TemplatesPadraoTestes : IDisposable
{
    private readonly Apoio _apoio = new();

    private string Texto(string template, object dados, int colunas = 48, TipoCodigoBarras tipo = TipoCodigoBarras.Ean13)
    {
        using var servicos = _apoio.Servicos();
        var documento = servicos.GetRequiredService<IServicoImpressao>().Renderizar(new ParteImpressao(template, dados, TipoCodigoBarras: tipo), colunas);
        // Lines may run up to a third past the column count: colunas × 4 / 3 allows 64 characters
        // at 48 columns and 42 at 32, with integer division.
        Assert.All(documento.Blocos.OfType<BlocoTexto>().SelectMany(b => b.Linhas),
            l => Assert.True(l.Length <= colunas * 4 / 3, $"Linha larga demais: {l}"));
        return documento.ParaTextoPlano();
    }

    /// <summary>
    /// Counts lines beginning with '+', the character the table renderer uses for its top and
    /// bottom border rows.
    /// </summary>
    private static int Regras(string texto) => texto.Split('\n').Count(l => l.StartsWith('+'));

    /// <summary>
    /// Pairs every comanda model title with both widths, so the theory runs each model at 48 and at
    /// 32 columns.
    /// </summary>
    public static TheoryData<string, int> Modelos()
    {
        var dados = new TheoryData<string, int>();
        foreach (var colunas in new[] { 48, 32 })
            foreach (var modelo in TemplatesPadrao.ModelosComanda)
                dados.Add(modelo.Titulo, colunas);
        return dados;
    }

    [Theory]
    [MemberData(nameof(Modelos))]
    public void ModeloDeComandaMostraNumeroPesoETotal(string titulo, int colunas)
    {
        var modelo = TemplatesPadrao.ModelosComanda.Single(m => m.Titulo == titulo).Conteudo;
        var texto = Texto(modelo, Apoio.Comanda(), colunas);
        // A second copy of the comanda with fixed-price weighing, zero measured weight and a total
        // of 45, used to check that no weight in kg is printed.
        var precoFixo = Apoio.Comanda();
        (precoFixo.Pesagem.Modalidade, precoFixo.Pesagem.PesoAferido, precoFixo.Pesagem.Total) = (ModalidadePesagem.Fixo, 0m, 45m);

        Assert.Contains("57", texto);
        Assert.Contains("0,452", texto);
        Assert.Contains("R$ 18,03", texto);
        Assert.DoesNotContain("kg", Texto(modelo, precoFixo, colunas));
    }

    [Theory]
    [InlineData(48)]
    [InlineData(32)]
    public void ComplementosRenderizamComADadosDaComanda(int colunas)
    {
        // Every complement is rendered with the same comanda data, and the assertions index the
        // results in the listed order.
        var textos = TemplatesPadrao.Complementos.Select(c => Texto(c.Conteudo, Apoio.Comanda(), colunas)).ToList();

        Assert.Equal([1, 2, 3, 4, 5], TemplatesPadrao.Complementos.Select(c => c.Ordem));
        // Every complement starts inactive.
        Assert.All(TemplatesPadrao.Complementos, c => Assert.False(c.Ativo));
        Assert.Contains("Comanda 57", textos[0]);
        // Line breaks are turned into spaces so the wrapped paragraph can be matched as one
        // sentence at either width.
        Assert.Contains("Na Restaurante Sabor a comida é feita todos os dias com ingredientes frescos, escolhidos logo cedo. O bufê é reposto durante todo o almoço e você paga", textos[1].ReplaceLineEndings(" "));
        Assert.Contains("COMANDA-57 (CODE128)", textos[2]);
        Assert.Contains("R$ 18,03", textos[3]);
        Assert.Equal(2, Regras(textos[3]));
        Assert.Contains("SOBREMESA", textos[4]);
    }

    [Theory]
    [InlineData(48)]
    [InlineData(32)]
    public void RelatoriosListaDePrecosETesteMostramOsNumerosDasClasses(int colunas)
    {
        var empresa = new DadosEmpresa { Nome = "Restaurante Sabor" };
        var inicio = new DateTime(2026, 10, 1);
        // Two weighings of 0.4 and 0.6 kg worth 16 and 24 give totals of 1,000 kg and R$ 40,00,
        // and averages of 0,500 kg and R$ 20,00 per weighing.
        List<DadosItemPesagem> pesagens =
        [
            new() { Numero = 1, Data = inicio.AddHours(12), Descricao = "Refeição", PesoAferido = 0.4m, ValorUnitario = 40m, Total = 16m, AVontade = true },
            new() { Numero = 2, Data = inicio.AddHours(13), Descricao = "Refeição", PesoAferido = 0.6m, ValorUnitario = 40m, Total = 24m },
        ];

        var diario = Texto(TemplatesPadrao.RelatorioDiario, new DadosRelatorioDiario { Empresa = empresa, Data = inicio, Pesagens = pesagens }, colunas);
        Assert.Contains("Restaurante Sabor", diario);
        Assert.Contains("01/10/2026", diario);
        Assert.Contains("1,000 kg", diario);
        Assert.Contains("R$ 40,00", diario);
        Assert.Contains("R$ 20,00", diario);
        Assert.Contains("0,500 kg", diario);
        Assert.Contains("0,600 kg", diario);

        // October has 4 comandas and 2 kg, so 0,500 kg each, and both months together make R$
        // 120,00 and 3,000 kg. The end date is one day before 01/12, so the range prints as
        // 01/10/2026 to 30/11/2026.
        var faturamento = Texto(TemplatesPadrao.RelatorioFaturamento, new DadosRelatorioFaturamento
        {
            Empresa = empresa, TipoAgrupamento = "MENSAL", Inicio = inicio, Fim = inicio.AddMonths(2).AddDays(-1),
            Itens = [new() { Periodo = "10/2026", QuantidadeComandasEmitidas = 4, PesoTotalAferido = 2m, FaturamentoTotal = 80m },
                     new() { Periodo = "11/2026", QuantidadeComandasEmitidas = 1, PesoTotalAferido = 1m, FaturamentoTotal = 40m }],
        }, colunas);
        Assert.Contains("01/10/2026 a 30/11/2026", faturamento);
        Assert.Contains("0,500", faturamento);
        Assert.Contains("R$ 120,00", faturamento);
        Assert.Contains("3,000 kg", faturamento);

        // DaHora builds an item for a single hour. Noon gets 5 comandas over 2 days, shown as 2,5
        // per day and R$ 20,00 per comanda (100 / 5), while the 13:00 item keeps zero values.
        var meioDia = ItemRelatorioFluxoPesagens.DaHora(12);
        (meioDia.QuantidadeDiasAvaliados, meioDia.QuantidadeComandasEmitidas, meioDia.PesoTotalAferido, meioDia.FaturamentoTotal) = (2, 5, 2.5m, 100m);
        var fluxo = Texto(TemplatesPadrao.RelatorioFluxoPesagens, new DadosRelatorioFluxoPesagens
        {
            Empresa = empresa, Inicio = inicio, Fim = inicio.AddDays(6), Itens = [meioDia, ItemRelatorioFluxoPesagens.DaHora(13)],
        }, colunas);
        Assert.Contains("12:00", fluxo);
        Assert.Contains("2,5", fluxo);
        Assert.Contains("R$ 20,00", fluxo);

        // The listing shows day/month and time, so the second weighing appears as 01/10 13:00.
        var listagem = Texto(TemplatesPadrao.RelatorioListagemPesagens, new DadosRelatorioListagemPesagens { Empresa = empresa, Inicio = inicio, Fim = inicio, Itens = pesagens }, colunas);
        Assert.Contains("01/10 13:00", listagem);
        Assert.Contains("R$ 40,00", listagem);
        Assert.Contains("Refeição", listagem);

        // The two items add up to 40 + 29,90 = R$ 69,90.
        var porPreco = Texto(TemplatesPadrao.RelatorioVendaPorPreco, new DadosRelatorioVendaPorPreco
        {
            Empresa = empresa, Inicio = inicio, Fim = inicio,
            Itens = [new() { Descricao = "Refeição", NumeroComandas = 2, PesoAferido = 1m, Quantidade = 1m, Total = 40m },
                     new() { Descricao = "Churrasco", NumeroComandas = 1, Quantidade = 1m, Total = 29.9m }],
        }, colunas);
        Assert.Contains("Churrasco", porPreco);
        Assert.Contains("R$ 69,90", porPreco);
        // Every report draws exactly one table: one top border row and one bottom border row.
        Assert.All(new[] { diario, faturamento, fluxo, listagem, porPreco }, relatorio => Assert.Equal(2, Regras(relatorio)));

        // Besides the item's value, the price list is expected to contain the "Número 0|Comanda
        // em" line and a run of underscores.
        var lista = Texto(TemplatesPadrao.ListaPrecos, new DadosListaPrecos { Itens = [new() { TeclaAtalho = "1", Titulo = "Refeição", Valor = 39.9m }] }, colunas);
        Assert.Contains("Número 0|Comanda em", lista);
        Assert.Contains("__________", lista);
        Assert.Contains("R$ 39,90", lista);

        var teste = Texto(TemplatesPadrao.TesteImpressao, new DadosTesteImpressao { NomeImpressora = "Térmica 80", ColunasFonteNormal = 48 }, colunas);
        Assert.Contains("Térmica 80", teste);
        Assert.Contains("Colunas da fonte normal: 48", teste);
    }

    [Fact]
    public void OrdemSegueAListaDeModelosEOManualEstaEmbutido()
    {
        // Ordem ranks a title by its place in the model list: the clássico model is 0, the
        // Minimalista model is 7, and an unknown title sorts last with int.MaxValue.
        Assert.Equal(0, TemplatesPadrao.Ordem("modelo 01 - clássico"));
        Assert.Equal(7, TemplatesPadrao.Ordem("Modelo 12 - Minimalista"));
        Assert.Equal(int.MaxValue, TemplatesPadrao.Ordem("Outro"));
        // The manual for the template language is exposed as a string that starts with a Markdown
        // heading.
        Assert.StartsWith("# Linguagem dos templates", TemplatesPadrao.DocumentacaoLinguagem);
    }

    public void Dispose() => _apoio.Dispose();
}
