/*
 * Printing service contract: render one part into a document, print a list of parts asynchronously
 * with a printer configuration, and list installed printers.
 */
using BalancaAutomatica.Impressao.Configuracao;
using BalancaAutomatica.Impressao.Documento;
using BalancaAutomatica.Impressao.Partes;

namespace BalancaAutomatica.Impressao.Servico;

public interface IServicoImpressao
{
    Task   ImprimirAsync(
           IReadOnlyList<ParteImpressao> partes,
           ConfiguracaoImpressora configuracao,
           CancellationToken ct = default);

    /// <summary>
    /// The column count comes in as its own argument here, not through ConfiguracaoImpressora.
    /// </summary>
    DocumentoImpressao             Renderizar(ParteImpressao parte, int colunasFonteNormal);
    IReadOnlyList<string>          ImpressorasInstaladas();
}
