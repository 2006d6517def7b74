/*
 * Pairs a version number with a read-only list of print documents in one immutable record.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using BalancaAutomatica.Impressao.Documento;

namespace BalancaAutomatica.Impressao.ImpressoraVirtual;

internal sealed record ArquivoDocumentos(
    int Versao,
    IReadOnlyList<DocumentoImpressao> Documentos
);
