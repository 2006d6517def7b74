namespace BalancaAutomatica.Impressao.EscPos;

/// <summary>
/// Imagem preto e branco: <paramref name="Largura"/> x <paramref name="Altura"/> pixels, com
/// <paramref name="BytesPorLinha"/> bytes de <paramref name="Dados"/> por linha.
/// </summary>
public sealed record RasterMonocromatico(int Largura, int Altura, int BytesPorLinha, byte[] Dados);
