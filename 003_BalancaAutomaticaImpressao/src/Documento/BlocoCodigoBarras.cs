/*
 * Barcode block of a print document; its plain-text form shows simulated bars, then the value and
 * its symbology name.
 */
namespace BalancaAutomatica.Impressao.Documento;

public sealed record BlocoCodigoBarras(
    TipoCodigoBarras Tipo,
    string Valor,
    Alinhamento Alinhamento = Alinhamento.Centro,
    int? Altura = null,
    int? LarguraModulo = null)
    : BlocoImpressao;
