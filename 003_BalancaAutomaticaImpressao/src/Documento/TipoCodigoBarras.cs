/*
 * Barcode symbologies a document can use: EAN-13 and Code 128.
 */
namespace BalancaAutomatica.Impressao.Documento;

public enum TipoCodigoBarras { Ean13, Code128 }
