/*
 * Setup steps, each with a Portuguese display label; values run 0 to 9 in declaration order, so
 * Licenca is the default value.
 */
using System.ComponentModel;

namespace BalancaAutomatica.Core.Modulos.Implantacao.Enums;

public enum EtapaImplantacao
{
    [Description("Licença")]
    Licenca = 0,

    [Description("Preços")]
    Precos = 1,

    [Description("Empresa")]
    Empresa = 2,

    [Description("Modelo da comanda")]
    ModeloComanda = 3,

    /// <summary>
    /// The label says this step covers the comanda and also additional products.
    /// </summary>
    [Description("Comanda e produtos adicionais")]
    Comanda = 4,

    [Description("Complementos")]
    Complementos = 5,

    [Description("Balança")]
    Balanca = 6,

    [Description("Impressora")]
    Impressora = 7,

    [Description("Terminal")]
    Terminal = 8,

    [Description("Aparência")]
    Aparencia = 9,
}
