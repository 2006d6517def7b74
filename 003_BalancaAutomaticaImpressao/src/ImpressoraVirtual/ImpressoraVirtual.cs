using System.Linq;
using BalancaAutomatica.Impressao.Configuracao;
using BalancaAutomatica.Impressao.Documento;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace BalancaAutomatica.Impressao.ImpressoraVirtual;

/// <summary>
/// Registro de uma impressão na impressora virtual: não depende de hardware. Guarda os
/// documentos como vieram, o texto plano gerado por <see cref="DocumentoImpressao
/// .ParaTextoPlano"/>, os bytes enviados e o caminho do arquivo gravado (null se a gravação falhou).
/// </summary>
public sealed record ImpressaoVirtual(
    DateTime DataHora,
    IReadOnlyList<DocumentoImpressao> Documentos,
    string TextoPlano,
    byte[] Bytes,
    string? CaminhoArquivo);

/// <summary>
/// Substitui a impressora física em testes e na UI: cada impressão vira um arquivo em um
/// diretório configurado, a última impressão fica disponível e o evento
/// <see cref="DocumentoImpresso"/> avisa a UI para exibir o último comprovante.
/// </summary>
public sealed class ImpressoraVirtual
{
    private OpcoesImpressao _opcoes;
    private readonly ILogger _logger;
    private ImpressaoVirtual? _ultima;

    public ImpressoraVirtual(OpcoesImpressao opcoes, ILogger<ImpressoraVirtual>? logger = null)
    {
        _opcoes = opcoes;
        _logger = logger ?? NullLogger<ImpressoraVirtual>.Instance;
    }

    /// <summary>Última impressão, para a pré-visualização da UI. Thread-safe.</summary>
    public ImpressaoVirtual? UltimaImpressao => Volatile.Read(ref _ultima);

    /// <summary>Disparado após cada impressão; <see cref="UltimaImpressao"/> já está
    /// atualizada quando os assinantes são chamados.</summary>
    public event EventHandler<ImpressaoVirtual>? DocumentoImpresso;

    /// <summary>
    /// Caminho do arquivo estruturado que acompanha um comprovante de texto (gravado só com
    /// <see cref="OpcoesImpressao.GravarDocumentosImpressoraVirtual"/>). Mesmo prefixo do
    /// arquivo de texto, para reencontrar o par.
    /// </summary>
    public static string CaminhoDocumentos(string caminhoTexto) => Path.ChangeExtension(caminhoTexto, ".json");

    internal ImpressaoVirtual Imprimir(IReadOnlyList<DocumentoImpressao> documentos, byte[] bytes)
    {
        var agora = DateTime.Now;
        // The text is built outside the try, so an exception thrown while converting a document
        // reaches the caller and nothing is written or published.
        var texto = string.Concat(documentos.Select(d => d.ParaTextoPlano()));
        string? caminho = null;

        try
        {
            Directory.CreateDirectory(_opcoes.DiretorioImpressoraVirtual);
            // The full name is 10 + 19 + 1 + 32 = 62 characters. Cutting it to 40 keeps the
            // timestamp to the millisecond plus the first 10 hex digits of the GUID, so two prints
            // in the same millisecond still get distinct names.
            var prefixo = $"impressao-{agora:yyyyMMdd-HHmmss-fff}-{Guid.NewGuid():N}"[..40];
            caminho = Path.Combine(_opcoes.DiretorioImpressoraVirtual, prefixo + ".txt");
            // The text is written as UTF-8 without a BOM, so the file starts directly with the
            // receipt text.
            File.WriteAllText(caminho, texto, new System.Text.UTF8Encoding(false));
            if (_opcoes.GravarBytesImpressoraVirtual)
            {
                // The .bin file shares the prefix of the .txt file. If writing it fails, the .txt
                // file is already on disk, yet the record still reports the path as null.
                File.WriteAllBytes(Path.ChangeExtension(caminho, ".bin"), bytes);
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // A impressora virtual é utilitário: não pode derrubar o app com problema de disco.
            _logger.LogWarning(ex, "Impressora virtual: não foi possível gravar em {Diretorio}", _opcoes.DiretorioImpressoraVirtual);
            // A null path tells callers and the UI that nothing usable was saved.
            caminho = null;
        }

        // The structured copy is written only next to a text file that was saved, so a .json file
        // never exists without its .txt pair.
        if (caminho is not null && _opcoes.GravarDocumentosImpressoraVirtual)
        {
            GravarDocumentos(documentos, caminho);
        }

        var registro = new ImpressaoVirtual(agora, documentos, texto, bytes, caminho);
        // The record is published before the event is raised, so subscribers reading
        // UltimaImpressao see this print and not the previous one.
        Volatile.Write(ref _ultima, registro);
        // The path is null here when the write failed, and it is logged that way.
        _logger.LogInformation("Impressora virtual: impressão gravada em {Caminho}", caminho);
        try
        {
            DocumentoImpresso?.Invoke(this, registro);
        }
        catch (Exception ex)
        {
            // Um assinante defeituoso não pode reportar o mesmo cupom como falha (duplo cupom).
            _logger.LogError(ex, "Impressora virtual: erro em um assinante de DocumentoImpresso");
        }
        // The record is returned even when the disk write failed, so the print itself never fails
        // for disk reasons.
        return registro;
    }

    /// <summary>
    /// Falha não derruba o app pelo mesmo motivo do texto puro, mas é logada.
    /// OutOfMemoryException não é capturada.
    /// </summary>
    private void GravarDocumentos(IReadOnlyList<DocumentoImpressao> documentos, string caminhoTexto)
    {
        try
        {
            // The .json file is written separately from the .txt file, so a failure here leaves
            // the text file and the returned path as they are.
            File.WriteAllText(CaminhoDocumentos(caminhoTexto), SerializadorDocumentos.Serializar(documentos), new System.Text.UTF8Encoding(false));
        }
        catch (Exception ex) when (ex is not OutOfMemoryException)
        {
            _logger.LogWarning(ex, "Impressora virtual: não foi possível gravar os documentos de {Caminho}", caminhoTexto);
        }
    }
}
