/*
 * Numbering modes with display labels; Sequencial is 0 and the default, and ZeraTodoDia restarts
 * every day.
 */
using System.ComponentModel;

namespace BalancaAutomatica.Core.Modulos.Comandas.Enums;

public enum TipoNumeracao
{
    [Description("Sequencial")]
    Sequencial = 0,

    [Description("Zera todo dia")]
    ZeraTodoDia = 1
}
