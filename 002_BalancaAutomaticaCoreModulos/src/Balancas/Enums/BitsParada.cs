/*
 * Stop-bit choices with display labels; the numbers match those of System.IO.Ports.StopBits, so
 * UmEMeio is 3 and not a count.
 */
using System.ComponentModel;

namespace BalancaAutomatica.Core.Modulos.Balancas.Enums;

public enum BitsParada
{
    [Description("1")]
    Um = 1,

    [Description("2")]
    Dois = 2,

    [Description("1,5")]
    UmEMeio = 3
}
