/*
 * Pricing modes with display labels: per kilo, which is 0 and the default, or fixed.
 */
using System.ComponentModel;

namespace BalancaAutomatica.Core.Modulos.Precos.Enums;

public enum ModalidadePreco
{
    [Description("Por quilo")]
    PorQuilo = 0,

    [Description("Fixo")]
    Fixo = 1,
}
