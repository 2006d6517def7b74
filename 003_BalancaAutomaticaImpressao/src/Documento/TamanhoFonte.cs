/*
 * Three font sizes for printed documents: Pequena, Normal and Grande.
 */
namespace BalancaAutomatica.Impressao.Documento;

public enum TamanhoFonte { Pequena, Normal, Grande }
