/*
 * Drives the print service end to end through the dependency container. Printing to the virtual
 * printer raises an event and writes plain text, optional raw bytes and serialized documents to
 * disk. Printing to an installed printer goes through the spooler, whose bytes land as files in a
 * folder per printer. Each test builds its own container from the shared Apoio, which owns the
 * working folder and is disposed with the class.
 */
using System.Runtime.InteropServices;
using BalancaAutomatica.Impressao.Configuracao;
using BalancaAutomatica.Impressao.Documento;
using BalancaAutomatica.Impressao.Excecoes;
using BalancaAutomatica.Impressao.ImpressoraVirtual;
using BalancaAutomatica.Impressao.Partes;
using BalancaAutomatica.Impressao.Servico;
using BalancaAutomatica.Impressao.Templates;
using Microsoft.Extensions.DependencyInjection;

namespace BalancaAutomatica.Testes.Impressao;

public sealed class ImpressaoTestes : IDisposable
{
    private readonly Apoio _apoio = new();

    [Fact]
    public async Task ImpressoraVirtualGravaOsArquivosEAvisa()
    {
        // Raw-byte recording is switched on for this test only, which is why the .bin file checked
        // at the end exists.
        using var servicos = _apoio.Servicos(o => o.GravarBytesImpressoraVirtual = true);
        var impressora = servicos.GetRequiredService<ImpressoraVirtual>();
        ImpressaoVirtual? avisada = null;
        impressora.DocumentoImpresso += (_, impressao) => avisada = impressao;
        // Builds one comanda part plus two complement parts, which the virtual printer receives as
        // three documents.
        var partes = PartesComanda.Montar(TemplatesPadrao.ModelosComanda[0].Conteudo, Apoio.Comanda(),
            TemplatesPadrao.Complementos.Take(2).Select(c => c.Conteudo));

        await servicos.GetRequiredService<IServicoImpressao>().ImprimirAsync(partes, new ConfiguracaoImpressora("", 48, true, true));

        Assert.NotNull(avisada);
        Assert.Same(avisada, impressora.UltimaImpressao);
        Assert.Equal(3, avisada.Documentos.Count);
        // Each document except the last ends in a partial cut, and the final one ends in a total
        // cut, so the full cut falls after the job's last part.
        Assert.Equal(new BlocoCorte(TipoCorte.Parcial), avisada.Documentos[0].Blocos[^1]);
        Assert.Equal(new BlocoCorte(TipoCorte.Parcial), avisada.Documentos[1].Blocos[^1]);
        Assert.Equal(new BlocoCorte(TipoCorte.Total), avisada.Documentos[2].Blocos[^1]);
        Assert.Contains("COMANDA 57", avisada.TextoPlano);
        Assert.Contains("R$ 18,03", avisada.TextoPlano);
        var caminho = avisada.CaminhoArquivo!;
        Assert.StartsWith(Path.Combine(_apoio.Pasta, "virtual"), caminho);
        // The file at CaminhoArquivo holds exactly TextoPlano. The raw bytes sit beside it with a
        // .bin extension, and the documents sit in the file named by CaminhoDocumentos, which
        // deserializes back to three documents.
        Assert.Equal(avisada.TextoPlano, await File.ReadAllTextAsync(caminho));
        Assert.Equal(avisada.Bytes, await File.ReadAllBytesAsync(Path.ChangeExtension(caminho, ".bin")));
        Assert.Equal(3, SerializadorDocumentos.Desserializar(await File.ReadAllTextAsync(ImpressoraVirtual.CaminhoDocumentos(caminho))).Count);
    }

    [Fact]
    public async Task SemBytesPedidosNaoGravaBinESemCorteFinalNaoCorta()
    {
        using var servicos = _apoio.Servicos();
        // Prints a single part with an empty anonymous object as data. With this configuration and
        // default options, no cut block and no .bin file are produced, but the documents file is
        // still written.
        await servicos.GetRequiredService<IServicoImpressao>().ImprimirAsync(
            [new ParteImpressao("<p>x</p>", new { })], new ConfiguracaoImpressora("", 32, false, true));

        var ultima = servicos.GetRequiredService<ImpressoraVirtual>().UltimaImpressao!;
        Assert.DoesNotContain(ultima.Documentos[0].Blocos, b => b is BlocoCorte);
        Assert.False(File.Exists(Path.ChangeExtension(ultima.CaminhoArquivo, ".bin")));
        Assert.True(File.Exists(ImpressoraVirtual.CaminhoDocumentos(ultima.CaminhoArquivo!)));
    }

    /// <summary>
    /// Binds the C library's setenv, so the variable is written into the native environment of the
    /// process rather than only the managed one.
    /// </summary>
    [DllImport("libc", EntryPoint = "setenv")]
    private static extern int DefinirAmbienteNativo(string nome, string valor, int sobrescrever);

    [Fact]
    public async Task SpoolerEntregaOsBytesAImpressoraInstalada()
    {
        var impressoras = Path.Combine(_apoio.Pasta, "impressoras");
        Directory.CreateDirectory(Path.Combine(impressoras, "Térmica 80"));
        Directory.CreateDirectory(Path.Combine(impressoras, "Cozinha"));
        // O stand-in do winspool lê as impressoras do ambiente nativo do processo.
        DefinirAmbienteNativo("WINSPOOL_IMPRESSORAS", impressoras, 1);
        // With no feed lines before the cut, the printed bytes end directly in the cut command,
        // which the check on the last three bytes relies on.
        using var servicos = _apoio.Servicos(o => o.LinhasAvancoAntesDoCorte = 0);
        var servico = servicos.GetRequiredService<IServicoImpressao>();

        // Installed printers come back sorted by name, not in the order their folders were
        // created.
        Assert.Equal(["Cozinha", "Térmica 80"], servico.ImpressorasInstaladas());
        await servico.ImprimirAsync([new ParteImpressao("<p>Ola</p>", new { })], new ConfiguracaoImpressora("Térmica 80", 48, true, false));
        // A name that matches no printer folder fails with ExcecaoImpressao, and its message names
        // the printer and carries the native error code.
        var erro = await Assert.ThrowsAsync<ExcecaoImpressao>(() =>
            servico.ImprimirAsync([new ParteImpressao("<p>Ola</p>", new { })], new ConfiguracaoImpressora("Sala", 48, true, false)));

        // Exactly one file was spooled for the matching printer, starting with the encoder header
        // and containing the text. The other printer's folder stays empty.
        var impresso = await File.ReadAllBytesAsync(Assert.Single(Directory.GetFiles(Path.Combine(impressoras, "Térmica 80"))));
        Assert.Equal([0x1B, 0x40, 0x1B, (byte)'t', 3], impresso[..5]);
        Assert.True(impresso.AsSpan().IndexOf("Ola"u8) > 0);
        Assert.Equal([0x1D, (byte)'V', 0], impresso[^3..]);
        Assert.StartsWith("Não foi possível abrir na impressora \"Sala\" (erro", erro.Message);
        Assert.Contains("1801", erro.Message);
        Assert.Empty(Directory.GetFiles(Path.Combine(impressoras, "Cozinha")));
    }

    public void Dispose() => _apoio.Dispose();
}
