/*
 * Checks the ESC/POS encoder byte by byte: text styles and accented characters, barcode commands
 * and how barcode values are validated, cut commands, and the module patterns the barcode
 * symbology helper computes for drawing. Most cases go through a helper that encodes a single
 * block with a feed of two lines before cuts. The helper drops the five-byte header, so each
 * expectation starts at the block's own commands.
 */
using BalancaAutomatica.Impressao.Documento;
using BalancaAutomatica.Impressao.EscPos;
using BalancaAutomatica.Impressao.Excecoes;

namespace BalancaAutomatica.Testes.Impressao;

public class EscPosTestes
{
    /// <summary>
    /// Slicing from index 5 removes the header that the first test shows in full: the initialise
    /// command followed by the character-table selection.
    /// </summary>
    private static byte[] Codificar(params BlocoImpressao[] blocos)
        => new CodificadorEscPos(new OpcoesEscPos(LinhasAvancoAntesDoCorte: 2))
            .Codificar(new DocumentoImpressao(48, blocos))[5..];

    [Fact]
    public void EstilosEAcentosNaPagina860()
    {
        // The underlined text keeps its two trailing spaces in the output, while the unstyled "a
        // " case further down loses them.
        var documento = new DocumentoImpressao(48, [new BlocoTexto(["Ação  "], new EstiloTexto(Negrito: true, Sublinhado: true, Tamanho: TamanhoFonte.Grande))]);

        var bytes = new CodificadorEscPos().Codificar(documento);

        // After the line break every style that was switched on is switched off again and the font
        // is set back with ESC M 0, so the next block starts from the default state.
        Assert.Equal(new byte[]
        {
            0x1B, 0x40, 0x1B, (byte)'t', 3,
            0x1B, 0x61, 0, 0x1B, (byte)'E', 1, 0x1B, (byte)'-', 1, 0x1D, (byte)'!', 0x11,
            (byte)'A', 0x87, 0x84, (byte)'o', (byte)' ', (byte)' ', 0x0A,
            0x1B, (byte)'E', 0, 0x1B, (byte)'-', 0, 0x1D, (byte)'!', 0, 0x1B, (byte)'M', 0,
        }, bytes);
        Assert.Equal([0x1B, 0x61, 0, (byte)'a', 0x0A], Codificar(new BlocoTexto(["a  "], EstiloTexto.Padrao))[..5]);
        // The small size is expressed as a font change (ESC M 1) before the text, and no size byte
        // is sent.
        Assert.Equal([0x1B, 0x61, 0, 0x1B, (byte)'M', 1, (byte)'a', 0x0A], Codificar(new BlocoTexto(["a"], new EstiloTexto(Tamanho: TamanhoFonte.Pequena)))[..8]);
        // Characters the code page cannot represent come out as '?' in the preview string, while
        // the accented letters survive.
        Assert.Equal("Ação ?", new CodificadorEscPos().ComoImpresso("Ação €"));
        // An unsupported code page fails when the encoder is constructed, before anything is
        // encoded.
        Assert.Throws<ExcecaoImpressao>(() => new CodificadorEscPos(new OpcoesEscPos(PaginaCodigo: 1234)));
    }

    [Fact]
    public void CodigosDeBarras()
    {
        // The 13-digit value carries its check digit. For 789123456789 the odd positions sum to 36
        // and the even ones to 33, and 36 + 3×33 = 135, so the check digit is 5. The encoder
        // accepts it and sends only the twelve data digits with length 12.
        var ean = Codificar(new BlocoCodigoBarras(TipoCodigoBarras.Ean13, "7891234567895"));
        // Code128 data gets the "{B" prefix and every literal '{' is doubled, so "AB{1" becomes
        // the seven bytes "{BAB{{1".
        var code128 = Codificar(new BlocoCodigoBarras(TipoCodigoBarras.Code128, "AB{1", Alinhamento.Direita, Altura: 40, LarguraModulo: 2));

        // Defaults visible here are centred alignment, height 80 and module width 3. After the
        // barcode, alignment is reset to left.
        Assert.Equal([0x1B, (byte)'a', 1, 0x1D, (byte)'H', 2, 0x1D, (byte)'f', 1, 0x1D, (byte)'h', 80, 0x1D, (byte)'w', 3,
            0x1D, 0x6B, 0x43, 12, .. "789123456789"u8, 0x0A, 0x1B, (byte)'a', 0], ean);
        Assert.Equal([0x1B, (byte)'a', 2, 0x1D, (byte)'H', 2, 0x1D, (byte)'f', 1, 0x1D, (byte)'h', 40, 0x1D, (byte)'w', 2,
            0x1D, 0x6B, 0x49, 7, .. "{BAB{{1"u8, 0x0A, 0x1B, (byte)'a', 0], code128);
    }

    /// <summary>
    /// The rejected cases are: too few digits, a wrong check digit (5 is the correct one), a
    /// non-digit, letters Code128 cannot carry, and an empty value.
    /// </summary>
    [Theory]
    [InlineData(TipoCodigoBarras.Ean13, "123")]
    [InlineData(TipoCodigoBarras.Ean13, "7891234567890")]
    [InlineData(TipoCodigoBarras.Ean13, "78912345678a")]
    [InlineData(TipoCodigoBarras.Code128, "Ação")]
    [InlineData(TipoCodigoBarras.Code128, "")]
    public void ValorQueASimbologiaNaoCarregaEhRecusado(TipoCodigoBarras tipo, string valor)
    {
        Assert.Throws<ExcecaoImpressao>(() => Codificar(new BlocoCodigoBarras(tipo, valor)));
    }

    [Fact]
    public void Code128LongoDemaisParaOByteDeTamanho()
    {
        // The length byte caps the encoded data at 255. Here 253 plain characters plus the
        // two-byte prefix fit exactly, while 127 braces double to 254 and reach 256 with the
        // prefix.
        SimbologiaCodigoBarras.Validar(TipoCodigoBarras.Code128, new string('x', 253));
        Assert.Throws<ExcecaoImpressao>(() => SimbologiaCodigoBarras.Validar(TipoCodigoBarras.Code128, new string('{', 127)));
    }

    [Fact]
    public void Cortes()
    {
        // Each cut is preceded by a feed of the configured two lines, while a block with no cut
        // produces no bytes at all, not even the feed.
        Assert.Equal([0x1B, (byte)'d', 2, 0x1D, (byte)'V', 1], Codificar(new BlocoCorte(TipoCorte.Parcial)));
        Assert.Equal([0x1B, (byte)'d', 2, 0x1D, (byte)'V', 0], Codificar(new BlocoCorte(TipoCorte.Total)));
        Assert.Empty(Codificar(new BlocoCorte(TipoCorte.Nenhum)));
    }

    [Fact]
    public void ModulosDasSimbologias()
    {
        var ean = SimbologiaCodigoBarras.Modulos(TipoCodigoBarras.Ean13, "400638133393");
        var code128 = SimbologiaCodigoBarras.Modulos(TipoCodigoBarras.Code128, "AB");

        string Texto(bool[] modulos, int inicio, int tamanho) => string.Concat(modulos.Skip(inicio).Take(tamanho).Select(m => m ? '1' : '0'));
        // An EAN-13 symbol has 95 modules: 3 + 6×7 + 5 + 6×7 + 3.
        Assert.Equal(95, ean.Length);
        // Guarda, '0' no conjunto L (primeiro dígito 4: LGLLGG), '0' no G, guarda central e '1' em R no fim.
        Assert.Equal("101" + "0001101" + "0100111", Texto(ean, 0, 17));
        Assert.Equal("01010", Texto(ean, 45, 5));
        Assert.Equal("1100110" + "101", Texto(ean, 85, 10));
        Assert.Equal("4006381333931", SimbologiaCodigoBarras.TextoLegivel(TipoCodigoBarras.Ean13, "400638133393"));

        // Start B, 'A', 'B', verificação (104 + 33 + 2×34) % 103 = 102 e stop.
        Assert.Equal(57, code128.Length);
        // Code128 spends 11 modules on each symbol and 13 on stop, so 4×11 + 13 = 57.
        Assert.Equal("11010010000" + "10100011000" + "10001011000" + "11110101110" + "1100011101011", Texto(code128, 0, 57));
        // Barras turns the module pattern into dark runs as (start, width) pairs. "11010010000"
        // gives a bar of width 2 at 0, then bars of width 1 at 3 and at 6.
        Assert.Equal([(0, 2), (3, 1), (6, 1)], SimbologiaCodigoBarras.Barras(code128).Take(3));

        // With no explicit width, the result depends on the printable dots. 576 gives 3 even
        // though 95×6 = 570 would fit, 200 gives 2 because 95×2 = 190, and 50 still gives 1
        // although 95 modules exceed it. An explicit width of 5 is returned unchanged.
        Assert.Equal(3, SimbologiaCodigoBarras.LarguraModulo(TipoCodigoBarras.Ean13, "400638133393", null, 576));
        Assert.Equal(2, SimbologiaCodigoBarras.LarguraModulo(TipoCodigoBarras.Ean13, "400638133393", null, 200));
        Assert.Equal(1, SimbologiaCodigoBarras.LarguraModulo(TipoCodigoBarras.Ean13, "400638133393", null, 50));
        Assert.Equal(5, SimbologiaCodigoBarras.LarguraModulo(TipoCodigoBarras.Ean13, "400638133393", 5, 50));
    }
}
