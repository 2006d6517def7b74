namespace BalancaAutomatica.Impressao.Layout.Grade;

// Como uma linha dimensiona a própria altura quando a grade é renderizada.
internal readonly record struct DefinicaoLinha(TipoAltura Tipo, int Altura);
