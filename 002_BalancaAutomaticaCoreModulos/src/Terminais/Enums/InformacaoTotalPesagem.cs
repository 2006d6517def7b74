/*
 * Choices for what a weighing total shows: weight times the price per kilo, or the à vontade
 * value.
 */
using System.ComponentModel;

namespace BalancaAutomatica.Core.Modulos.Terminais.Enums;

public enum InformacaoTotalPesagem
{
    [Description("Peso × valor do quilo")]
    PesoMultiplicadoPeloValorQuilo = 0,

    [Description("Valor do à vontade")]
    ExibirValorDoAVontade = 1,
}
