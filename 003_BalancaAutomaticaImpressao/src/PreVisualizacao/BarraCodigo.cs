namespace BalancaAutomatica.Impressao.PreVisualizacao;

/// <summary>barra preta desenhada pelo codigo de barras, em unidades do papel</summary>
public readonly record struct BarraCodigo(double X, double Largura);
