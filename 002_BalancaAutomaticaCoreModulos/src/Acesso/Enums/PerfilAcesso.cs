/*
 * Access profiles with display labels; values rise from Anonimo at 0 through Gerente at 500 to
 * Admin at 1000.
 */
using System.ComponentModel;

namespace BalancaAutomatica.Core.Modulos.Acesso.Enums;

public enum PerfilAcesso
{
    [Description("Anônimo")]
    Anonimo = 0,

    [Description("Gerente")]
    Gerente = 500,

    [Description("Administrador")]
    Admin = 1000,
}
