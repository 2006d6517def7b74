/*
 * Voice choices with display labels numbered from 1, while the values run from 0 to 5, so
 * Feminina01 is the default.
 */
using System.ComponentModel;

namespace BalancaAutomatica.Core.Modulos.Terminais.Enums;

public enum Voz
{
    [Description("Feminina 1")]
    Feminina01 = 0,

    [Description("Feminina 2")]
    Feminina02 = 1,

    [Description("Feminina 3")]
    Feminina03 = 2,

    [Description("Masculina 1")]
    Masculina01 = 3,

    [Description("Masculina 2")]
    Masculina02 = 4,

    [Description("Masculina 3")]
    Masculina03 = 5
}
