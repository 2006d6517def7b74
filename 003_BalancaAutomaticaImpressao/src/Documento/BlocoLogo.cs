namespace BalancaAutomatica.Impressao.Documento;

/// <summary>
/// Logo já carregada como imagem. <paramref name="Largura"/>/<paramref name="Altura"/> são opcionais.
/// </summary>
public sealed record BlocoLogo(byte[] Imagem, Alinhamento Alinhamento, int? Largura, int? Altura) : BlocoImpressao;
