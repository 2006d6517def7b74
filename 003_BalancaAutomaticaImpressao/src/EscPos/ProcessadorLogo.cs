/*
 * Decodes a PNG, JPG or BMP logo with WPF imaging and turns it into a 1-bit raster ready for `GS v
 * 0`. The image is first sized by `TamanhoFinal` to fit the printable width and an overall cap.
 * Each pixel is then reduced to an alpha-blended luminance and marked black by a fixed threshold
 * or by error-diffusion dithering. The black pixels are packed MSB-first into rows as wide as the
 * printable area, shifted left, center or right to apply the alignment.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BalancaAutomatica.Impressao.Documento;
using BalancaAutomatica.Impressao.Excecoes;

namespace BalancaAutomatica.Impressao.EscPos;

/// <summary>
/// Processa logos para impressão térmica 1-bit.
/// </summary>
public static class ProcessadorLogo
{
    // Dimensão máxima, em pontos, da largura e da altura do logo.
    private const int DimensaoMaxima = 1200;

    // Luminância abaixo da qual o pixel é impresso em preto.
    public const int LimiarPreto = 160;

    public static RasterMonocromatico Processar(
        byte[] imagem,
        int larguraImprimivel,
        int? largura = null,
        int? altura = null,
        Alinhamento alinhamento = Alinhamento.Centro,
        bool dithering = false)
    {
        ArgumentNullException.ThrowIfNull(imagem);
        // Below 8 dots a raster row could not hold one byte.
        ArgumentOutOfRangeException.ThrowIfLessThan(larguraImprimivel, 8);

        BitmapSource origem;
        try
        {
            using var fluxo = new MemoryStream(imagem, writable: false);
            // `OnLoad` reads all pixels before the stream is disposed; only the first frame is
            // used.
            origem = BitmapDecoder.Create(
                    fluxo,
                    BitmapCreateOptions.PreservePixelFormat,
                    BitmapCacheOption.OnLoad)
                .Frames[0];
        }
        catch (Exception exception) when (
            exception is NotSupportedException
                or FileFormatException
                or ArgumentException
                or IOException)
        {
            throw new ExcecaoImpressao("Não foi possível ler a imagem do logo. Use PNG, JPG ou BMP.", exception);
        }

        var (finalLargura, finalAltura) = TamanhoFinal(
            origem.PixelWidth,
            origem.PixelHeight,
            largura,
            altura,
            larguraImprimivel);

        BitmapSource trabalho = origem;
        if (finalLargura != origem.PixelWidth || finalAltura != origem.PixelHeight)
        {
            trabalho = new TransformedBitmap(
                origem,
                new ScaleTransform(
                    finalLargura / (double)origem.PixelWidth,
                    finalAltura / (double)origem.PixelHeight));
        }

        // Converting to Bgra32 gives a fixed 4-byte layout, so the loop below can index blue,
        // green, red and alpha directly.
        var bgra = new FormatConvertedBitmap(trabalho, PixelFormats.Bgra32, null, 0);
        var largura32 = bgra.PixelWidth;
        var altura32 = bgra.PixelHeight;
        var stride = largura32 * 4;
        var pixels = new byte[stride * altura32];
        bgra.CopyPixels(pixels, stride, 0);

        var luminancia = new float[largura32 * altura32];
        for (var indice = 0; indice < luminancia.Length; indice++)
        {
            var azul = pixels[indice * 4];
            var verde = pixels[indice * 4 + 1];
            var vermelho = pixels[indice * 4 + 2];
            var alfa = pixels[indice * 4 + 3];
            // Mistura o pixel com o branco do papel conforme o alfa.
            var luminanciaOriginal = (vermelho * 299f + verde * 587f + azul * 114f) / 1000f;
            // A fully transparent pixel (alpha 0) becomes 255, or white paper, and is never
            // printed.
            luminancia[indice] = (luminanciaOriginal * alfa + 255f * (255 - alfa)) / 255f;
        }

        // The fixed threshold is 160, while `Dithering` splits at 128.
        var pretos = dithering ? Dithering(luminancia, largura32, altura32) : luminancia.Select(l => l < LimiarPreto).ToArray();

        // The row is widened to the printable width rounded down to whole bytes. For example, 576
        // printable dots and a 300-dot logo centered give an offset of (576-300)/2 = 138.
        var larguraRaster = Math.Max(largura32, (larguraImprimivel / 8) * 8);
        var bytesPorLinha = (larguraRaster + 7) / 8;
        var deslocamento = alinhamento switch
        {
            Alinhamento.Centro => (larguraRaster - largura32) / 2,
            Alinhamento.Direita => larguraRaster - largura32,
            _ => 0,
        };

        var dados = new byte[bytesPorLinha * altura32];
        for (var y = 0; y < altura32; y++)
        {
            for (var x = 0; x < largura32; x++)
            {
                if (!pretos[y * largura32 + x])
                {
                    continue;
                }

                // GS v 0 usa 1 para ponto preto; o bit mais significativo corresponde ao pixel
                // mais à esquerda.
                var destinoX = x + deslocamento;
                dados[y * bytesPorLinha + destinoX / 8] |= (byte)(0x80 >> (destinoX % 8));
            }
        }

        // The reported width is the padded byte width, not the logo width.
        return new RasterMonocromatico(bytesPorLinha * 8, altura32, bytesPorLinha, dados);
    }

    /// <summary>
    /// A single given dimension keeps the aspect ratio, and both given dimensions are used as-is.
    /// The result is then scaled down, never up, to fit the printable width and 1200 dots. For
    /// example, an 800x400 image on 576 dots becomes 576x288, and width 300 alone gives 300x150.
    /// </summary>
    internal static (int Largura, int Altura) TamanhoFinal(
        int larguraOrigem,
        int alturaOrigem,
        int? largura,
        int? altura,
        int larguraImprimivel)
    {
        double finalLargura = largura ?? larguraOrigem;
        double finalAltura = altura ?? alturaOrigem;
        if (largura.HasValue && !altura.HasValue)
        {
            finalAltura = Math.Max(1, Math.Round(alturaOrigem * (finalLargura / larguraOrigem)));
        }
        else if (!largura.HasValue && altura.HasValue)
        {
            finalLargura = Math.Max(1, Math.Round(larguraOrigem * (finalAltura / alturaOrigem)));
        }

        var limite = Math.Min(larguraImprimivel, DimensaoMaxima);
        // `Math.Min(1, ...)` ensures small images keep their size.
        var escala = Math.Min(1, Math.Min(limite / finalLargura, DimensaoMaxima / finalAltura));
        return (Math.Max(1, (int)Math.Round(finalLargura * escala)), Math.Max(1, (int)Math.Round(finalAltura * escala)));
    }

    /// <summary>
    /// Floyd–Steinberg diffusion over a copy, so the caller's luminance array is left unchanged.
    /// Error goes only to pixels not yet visited, with weights 7, 3, 5 and 1 over 16.
    /// </summary>
    private static bool[] Dithering(float[] luminancia, int largura, int altura)
    {
        var copia = (float[])luminancia.Clone();
        var pretos = new bool[copia.Length];
        for (var y = 0; y < altura; y++)
        {
            for (var x = 0; x < largura; x++)
            {
                var indice = y * largura + x;
                var atual = copia[indice];
                var preto = atual < 128 ? 0 : 255;
                pretos[indice] = preto == 0;
                // A negative error darkens the neighbors, and a positive error lightens them.
                var erro = atual - preto;
                if (x + 1 < largura)
                {
                    copia[indice + 1] += erro * 7 / 16f;
                }

                if (y + 1 < altura)
                {
                    if (x > 0)
                    {
                        copia[indice + largura - 1] += erro * 3 / 16f;
                    }

                    copia[indice + largura] += erro * 5 / 16f;
                    if (x + 1 < largura)
                    {
                        copia[indice + largura + 1] += erro * 1 / 16f;
                    }
                }
            }
        }

        return pretos;
    }
}
