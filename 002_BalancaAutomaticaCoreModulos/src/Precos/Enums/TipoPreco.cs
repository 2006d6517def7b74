/*
 * Price tiers with display labels; Comum is 0 and therefore the default value.
 */
using System.ComponentModel;

namespace BalancaAutomatica.Core.Modulos.Precos.Enums;

public enum TipoPreco
{
    [Description("Comum")]
    Comum = 0,

    [Description("Especial")]
    Especial = 1,

    [Description("Especial 2")]
    Especial2 = 2,
}
