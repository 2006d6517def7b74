using BalancaAutomatica.Impressao.Documento;

namespace BalancaAutomatica.Impressao.PreVisualizacao;

/// <summary>Identidade do logotipo usada pelo montador para deduplicar imagens dentro de uma montagem.</summary>
/// <param name="Imagem">Bits da imagem do logotipo.</param>
/// <param name="LarguraImprimivel">Largura imprimivel do papel.</param>
/// <param name="Largura">Largura pedida em unidades do papel (null = largura natural).</param>
/// <param name="Altura">Altura pedida em unidades do papel (null = deriva pela razao natural).</param>
/// <param name="Alinhamento">Alinhamento horizontal dentro da linha.</param>
/// <param name="Dithering">Se aplica dithering na rasterizacao. Compoe a chave.</param>
internal readonly record struct ChaveLogo(
    byte[]? Imagem,
    int LarguraImprimivel,
    int? Largura,
    int? Altura,
    Alinhamento Alinhamento,
    bool Dithering);
