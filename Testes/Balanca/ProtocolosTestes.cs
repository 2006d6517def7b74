/*
 * Tests the scale protocol catalog. Each protocol is found by id through ProtocolosBalanca, and
 * its TentarInterpretar turns a text frame into a reading, returning false for text it does not
 * accept. The cases cover a normal frame for every protocol, negative and placeholder frames,
 * unstable, overload and empty answers, and the catalog's lookup rules.
 */
using BalancaAutomatica.Balanca;

namespace BalancaAutomatica.Testes.Balanca;

public class ProtocolosTestes
{
    /// <summary>
    /// Each row pairs a protocol id with a frame in that protocol's own format and the weight it
    /// encodes. The frames differ in framing bytes, prefixes, separators and decimal marks.
    /// </summary>
    [Theory]
    [InlineData("elgin-dp15-plus", "\u0002 1250\u0003", 1.25)]
    [InlineData("elgin-sa110", "PESO 01250", 1.25)]
    [InlineData("filizola-pluris-top-6", "\u000200730\u0003", 0.73)]
    [InlineData("filizola-cs-15", "PS01250KG", 1.25)]
    [InlineData("toledo-prix-3", "\u000201250\u0003", 1.25)]
    [InlineData("toledo-prix-3-light", "\u000200500\u0003", 0.5)]
    [InlineData("toledo-prix-3-fit", "\u000212000\u0003", 12)]
    [InlineData("upx-wind-c3", "P 1250 1990 2487\r", 1.25)]
    [InlineData("upx-ea-32", "\u000201250\u0003", 1.25)]
    [InlineData("upx-acqua-15", "\u0002 0125000000000000000\u0003", 1.25)]
    [InlineData("urano-us-20-2-pop-s", "PESO L:  1.250kg", 1.25)]
    [InlineData("urano-us-31-2-pop-s", "P 01.250 kg", 1.25)]
    [InlineData("magna-lpcr-20", "PESO  1,250 kg", 1.25)]
    [InlineData("balmak-elco-15b", "\u0002001250\u0003", 1.25)]
    public void CadaProtocoloInterpretaOProprioQuadroERecusaUmEstranho(string id, string quadro, double pesoKg)
    {
        var protocolo = ProtocolosBalanca.Obter(id);

        Assert.True(protocolo.TentarInterpretar(quadro, out var leitura));
        // Attribute arguments cannot be decimal, so the expected weight arrives as a double and is
        // cast. The cast keeps 15 significant digits, so 0.73 becomes exactly 0.73m.
        Assert.Equal((decimal)pesoKg, leitura.PesoBrutoKg);
        Assert.False(leitura.Instavel);
        Assert.False(leitura.Negativo);
        Assert.Equal(quadro, leitura.TextoBruto);
        // Every protocol must reject a foreign frame and null without throwing.
        Assert.False(protocolo.TentarInterpretar("erro;", out _));
        Assert.False(protocolo.TentarInterpretar(null, out _));
    }

    /// <summary>
    /// Some rows carry no digits at all: a frame of N's or a NEG. marker still parses, flagged
    /// negative with weight 0.
    /// </summary>
    [Theory]
    [InlineData("toledo-prix-3", "\u0002NNNNN\u0003", 0)]
    [InlineData("elgin-dp15-plus", "\u0002-1250\u0003", -1.25)]
    [InlineData("filizola-cs-15", "PS-01250KG", -1.25)]
    [InlineData("upx-wind-c3", "P 1250 1990 0\r", -1.25)]
    [InlineData("urano-us-31-2-pop-s", "P-12.345 kg", -12.345)]
    [InlineData("magna-lpcr-20", "NEG.", 0)]
    public void PesoNegativo(string id, string quadro, double pesoKg)
    {
        Assert.True(ProtocolosBalanca.Obter(id).TentarInterpretar(quadro, out var leitura));
        Assert.True(leitura.Negativo);
        Assert.Equal((decimal)pesoKg, leitura.PesoBrutoKg);
    }

    [Fact]
    public void InstavelSobrecargaEVazio()
    {
        var toledo = ProtocolosBalanca.Obter("toledo-prix-3");
        // Frames of I's and of S's carry no weight. They parse as unstable and as overload, and
        // both have the weight marked unknown.
        Assert.True(toledo.TentarInterpretar("\u0002IIIII\u0003", out var instavel));
        Assert.True(toledo.TentarInterpretar("\u0002SSSSS\u0003", out var sobrecarga));
        Assert.True(instavel.Instavel);
        Assert.True(instavel.PesoDesconhecido);
        Assert.True(sobrecarga.Sobrecarga);
        Assert.True(sobrecarga.PesoDesconhecido);

        // Só os protocolos que aceitam resposta vazia a leem como zero.
        Assert.True(ProtocolosBalanca.Obter("upx-ea-32").TentarInterpretar("", out var vazia));
        // The same empty answer reads as zero for one protocol and is rejected by another.
        Assert.Equal(0m, vazia.PesoBrutoKg);
        Assert.False(toledo.TentarInterpretar("", out _));

        // Abaixo da tolerância de zero o peso é zero.
        Assert.True(toledo.TentarInterpretar("\u000200005\u0003", out var quaseZero));
        // 00005 is 0.005 kg in the three-decimal frame, and it reads as 0.
        Assert.Equal(0m, quaseZero.PesoBrutoKg);
    }

    [Fact]
    public void UranoUs20JuntaCopiasComRuido()
    {
        var urano = ProtocolosBalanca.Obter("urano-us-20-2-pop-s");

        // Each of the three copies has one unreadable digit in a different place, and the readable
        // digits together give 1,250, that is 1.25 kg.
        Assert.True(urano.TentarInterpretar("1,2?0 kg\n?,250 kg\n1,?50 kg", out var leitura));
        Assert.Equal(1.25m, leitura.PesoBrutoKg);
        // The same protocol also accepts an STX/ETX frame.
        Assert.True(urano.TentarInterpretar("\u000201250\u0003", out var basico));
        Assert.Equal(1.25m, basico.PesoBrutoKg);
    }

    [Fact]
    public void CatalogoTemCatorzeProtocolosELocalizaSemDiferenciarCaixa()
    {
        // There are fourteen protocols with fourteen distinct ids.
        Assert.Equal(14, ProtocolosBalanca.Todos.Count);
        Assert.Equal(14, ProtocolosBalanca.Todos.Select(p => p.Id).Distinct().Count());
        // Lookup ignores case, and a differently cased id returns the very instance found for the
        // default id.
        Assert.Same(ProtocolosBalanca.Obter(ProtocolosBalanca.IdPadrao), ProtocolosBalanca.Obter("Toledo-Prix-3"));
        Assert.True(ProtocolosBalanca.TentarObter("MAGNA-LPCR-20", out var magna));
        // The request command is the single ASCII byte P.
        Assert.Equal("P"u8.ToArray(), magna.ComandoSolicitacao.ToArray());
        // TentarObter returns false both for null and for an unknown id.
        Assert.False(ProtocolosBalanca.TentarObter(null, out _));
        Assert.False(ProtocolosBalanca.TentarObter("outra", out _));
    }
}
