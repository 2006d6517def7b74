/*
 * Checks the preview layout and the document serializer. MontadorPreVisualizacao lays documents
 * out as a page of elements and sheets, starting a new sheet after a total cut, drawing barcodes
 * from the symbology helper and replacing an invalid barcode with a warning.
 * SerializadorDocumentos writes documents to versioned JSON and reads them back, rejecting an
 * unknown version, an unknown block type and incomplete input.
 */
using BalancaAutomatica.Impressao.Documento;
using BalancaAutomatica.Impressao.EscPos;
using BalancaAutomatica.Impressao.Excecoes;
using BalancaAutomatica.Impressao.ImpressoraVirtual;
using BalancaAutomatica.Impressao.PreVisualizacao;

namespace BalancaAutomatica.Testes.Impressao;

public class PreVisualizacaoTestes
{
    [Fact]
    public void PaginaComFolhaPorCorteTotalBarrasEAvisos()
    {
        var documento = new DocumentoImpressao(48,
        [
            new BlocoTexto(["Comanda 57"], EstiloTexto.Padrao),
            new BlocoCodigoBarras(TipoCodigoBarras.Ean13, "400638133393"),
            new BlocoCorte(TipoCorte.Total),
            new BlocoTexto(["Extra"], EstiloTexto.Padrao),
            new BlocoCodigoBarras(TipoCodigoBarras.Ean13, "12"),
            new BlocoCorte(TipoCorte.Parcial),
        ]);

        // incluirRegua adds a ruler line, marked Auxiliar, as the first element ahead of the
        // document's own content.
        var pagina = new MontadorPreVisualizacao().Montar([documento], incluirRegua: true);

        Assert.Equal(640, pagina.Largura);
        // The total cut closes the first sheet. The remaining blocks form a second sheet whose
        // bottom edge is the page's bottom edge.
        Assert.Equal(2, pagina.Folhas.Count);
        Assert.Equal(0, pagina.Folhas[0].Y);
        Assert.Equal(pagina.Altura, pagina.Folhas[1].Y + pagina.Folhas[1].Altura);
        Assert.True(Assert.IsType<LinhaTextoPreVisualizacao>(pagina.Elementos[0]).Auxiliar);
        Assert.Equal("Comanda 57", Assert.IsType<LinhaTextoPreVisualizacao>(pagina.Elementos[1]).Texto);
        var codigo = Assert.IsType<CodigoBarrasPreVisualizacao>(pagina.Elementos[2]);
        Assert.Equal("4006381333931", codigo.TextoLegivel);
        // 95 modules at the default module width of 3 give a width of 285.
        Assert.Equal(95 * 3, codigo.Largura);
        Assert.Equal(SimbologiaCodigoBarras.Barras(SimbologiaCodigoBarras.Modulos(TipoCodigoBarras.Ean13, "400638133393")).Count, codigo.Barras.Count);
        // The barcode is centred in the printable width: 32 + (576 − 285) / 2 = 32 + 145 = 177.
        Assert.Equal(32 + (576 - 285) / 2, codigo.Barras[0].X);
        Assert.Equal(TipoCorte.Total, Assert.IsType<CortePreVisualizacao>(pagina.Elementos[3]).Tipo);
        // The invalid EAN "12" becomes a warning at index 5, after the "Extra" line at index 4,
        // and the partial cut still follows it.
        Assert.Contains("EAN-13", Assert.IsType<AvisoPreVisualizacao>(pagina.Elementos[5]).Mensagem);
        Assert.Equal(TipoCorte.Parcial, Assert.IsType<CortePreVisualizacao>(pagina.Elementos[6]).Tipo);
        // For the baseline of element 1, the lookup returns index 2, the barcode.
        Assert.Equal(2, pagina.PrimeiroVisivel(pagina.Elementos[1].Base));
        Assert.True(new MontadorPreVisualizacao().Montar([]).EstaVazia);
        // The ruler shows a dot for each column, a colon at every fifth column and the tens digit
        // at every tenth.
        Assert.Equal("....:....1....:....2", MontadorPreVisualizacao.Regua(20));
    }

    [Fact]
    public void DocumentosIdaEVolta()
    {
        DocumentoImpressao[] documentos =
        [
            new(48,
            [
                new BlocoTexto(["a", "b"], new EstiloTexto(Negrito: true, Tamanho: TamanhoFonte.Grande, Alinhamento: Alinhamento.Centro)),
                new BlocoLinhaEmBranco(TamanhoFonte.Pequena),
                new BlocoSeparador('=', 48, EstiloTexto.Padrao),
                new BlocoLogo([1, 2, 3], Alinhamento.Direita, 100, null),
                new BlocoCodigoBarras(TipoCodigoBarras.Code128, "AB", Altura: 50),
                new BlocoCorte(TipoCorte.Parcial),
            ]),
            new(32, []),
        ];

        var json = SerializadorDocumentos.Serializar(documentos);
        var lidos = SerializadorDocumentos.Desserializar(json);

        // Serializing what was read back reproduces the same JSON, so every block field survives
        // the round trip.
        Assert.Equal(json, SerializadorDocumentos.Serializar(lidos));
        Assert.Equal([typeof(BlocoTexto), typeof(BlocoLinhaEmBranco), typeof(BlocoSeparador), typeof(BlocoLogo), typeof(BlocoCodigoBarras), typeof(BlocoCorte)],
            lidos[0].Blocos.Select(b => b.GetType()));
        Assert.Equal(["a", "b"], Assert.IsType<BlocoTexto>(lidos[0].Blocos[0]).Linhas);
        // Records compare by value, so the barcode block read back equals a freshly built one with
        // the same height and defaults.
        Assert.Equal(new BlocoCodigoBarras(TipoCodigoBarras.Code128, "AB", Altura: 50), lidos[0].Blocos[4]);
        Assert.Equal(32, lidos[1].ColunasFonteNormal);

        // Version 2, an unknown block type string, truncated JSON and a document without its block
        // list each raise exactly ExcecaoImpressao.
        Assert.Throws<ExcecaoImpressao>(() => SerializadorDocumentos.Desserializar(json.Replace("\"versao\":1", "\"versao\":2")));
        Assert.Throws<ExcecaoImpressao>(() => SerializadorDocumentos.Desserializar(json.Replace("\"corte\"", "\"outro\"")));
        Assert.Throws<ExcecaoImpressao>(() => SerializadorDocumentos.Desserializar(json[..^5]));
        Assert.Throws<ExcecaoImpressao>(() => SerializadorDocumentos.Desserializar("{\"versao\":1,\"documentos\":[{\"colunasFonteNormal\":48}]}"));
    }
}
