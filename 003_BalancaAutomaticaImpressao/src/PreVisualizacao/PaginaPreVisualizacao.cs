namespace BalancaAutomatica.Impressao.PreVisualizacao;

/// <summary>Pagina montada da impressora: largura, altura e elementos normalizados para renderizacao.</summary>
/// <param name="Largura">Largura total do papel em milimetros.</param>
/// <param name="Altura">Altura total do papel em milimetros.</param>
/// <param name="Folhas">Bandas cortadas entre os cortes do documento.</param>
/// <param name="Elementos">Elementos concretos montados (textos, imagens, codigos de barras e cortes).</param>
public sealed partial record PaginaPreVisualizacao(
    double Largura,
    double Altura,
    IReadOnlyList<FolhaPreVisualizacao> Folhas,
    IReadOnlyList<ElementoPreVisualizacao> Elementos);
