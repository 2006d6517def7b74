/*
 * Width modes for layout grid elements: Fixa, Automatica or Proporcional.
 */
namespace BalancaAutomatica.Impressao.Layout.Grade;

internal enum TipoLargura { Fixa, Automatica, Proporcional }
