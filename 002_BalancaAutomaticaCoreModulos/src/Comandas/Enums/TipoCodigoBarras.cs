/*
 * Barcode symbologies on offer, each with its display label; Ean13 is 0 and the default.
 */
using System.ComponentModel;

namespace BalancaAutomatica.Core.Modulos.Comandas.Enums;

public enum TipoCodigoBarras
{
    [Description("EAN-13")]
    Ean13 = 0,

    [Description("Code 128")]
    Code128 = 1
}
