/*
 * Parity choices with Portuguese display labels; the numbers 0 to 4 match those of
 * System.IO.Ports.Parity.
 */
using System.ComponentModel;

namespace BalancaAutomatica.Core.Modulos.Balancas.Enums;

public enum Paridade
{
    [Description("Nenhuma")]
    Nenhuma = 0,

    [Description("Ímpar")]
    Impar = 1,

    [Description("Par")]
    Par = 2,

    [Description("Marca")]
    Marca = 3,

    [Description("Espaço")]
    Espaco = 4
}
