/*
 * Terminal layout models numbered 1 to 11; each label gives the model number and a short name for
 * the layout.
 */
using System.ComponentModel;

namespace BalancaAutomatica.Core.Modulos.Terminais.Enums;

public enum ModeloTerminal
{
    /// <summary>
    /// Numbering starts at 1, so default(ModeloTerminal) is 0, which matches no member and has no
    /// Description label.
    /// </summary>
    [Description("Modelo 1 – Robô")]
    Modelo1 = 1,

    [Description("Modelo 2 – Peso no centro")]
    Modelo2 = 2,

    [Description("Modelo 3 – Clássico")]
    Modelo3 = 3,

    [Description("Modelo 4 – Autoatendimento")]
    Modelo4 = 4,

    [Description("Modelo 5 – Foto de fundo")]
    Modelo5 = 5,

    [Description("Modelo 6 – Última comanda")]
    Modelo6 = 6,

    [Description("Modelo 7 – Números grandes")]
    Modelo7 = 7,

    [Description("Modelo 8 – Tabela de preços")]
    Modelo8 = 8,

    [Description("Modelo 9 – Monitor em pé")]
    Modelo9 = 9,

    [Description("Modelo 10 – Destaque da marca")]
    Modelo10 = 10,

    [Description("Modelo 11 – Passo a passo")]
    Modelo11 = 11
}
