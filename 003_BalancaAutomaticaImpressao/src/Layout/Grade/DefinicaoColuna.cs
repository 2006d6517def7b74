namespace BalancaAutomatica.Impressao.Layout.Grade;

// Como uma coluna dimensiona a própria largura quando a grade é renderizada.
internal readonly record struct DefinicaoColuna(TipoLargura Tipo, int Largura);
