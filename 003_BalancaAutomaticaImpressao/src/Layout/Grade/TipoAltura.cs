/*
 * Height modes for layout grid elements: Fixa or Automatica.
 */
namespace BalancaAutomatica.Impressao.Layout.Grade;

internal enum TipoAltura { Fixa, Automatica }
