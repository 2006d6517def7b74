/*
 * Turns print documents into one ESC/POS byte stream, and produces no device I/O. `Codificar`
 * resets the printer and selects the character table once, then walks every block of every
 * document. Each block is written by a branch that sets its own style or alignment and resets it
 * afterwards, so blocks do not leak formatting into each other. Text passes through a per-instance
 * character-to-byte cache tied to the configured code page. Logos go through `ProcessadorLogo` to
 * become a 1-bit raster, and barcodes are checked by `SimbologiaCodigoBarras` before their
 * commands are built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BalancaAutomatica.Impressao.Documento;
using BalancaAutomatica.Impressao.Excecoes;
using BalancaAutomatica.Impressao.PreVisualizacao;

namespace BalancaAutomatica.Impressao.EscPos;

/// <summary>
/// Encoder settings. `PaginaCodigo` must be a key of `TabelasEscT`, or the encoder constructor
/// throws. `LinhasAvancoAntesDoCorte` is capped at 255 when written. `AlturaCodigoBarras` is
/// clamped to 1..255 and is used only when a barcode block gives no height.
/// </summary>
public sealed record OpcoesEscPos(
    int PaginaCodigo = 860,
    int LinhasAvancoAntesDoCorte = 3,
    int AlturaCodigoBarras = 80,
    bool DitheringLogo = false)
{
    /// <summary>Os valores padrão do envio real.</summary>
    public static OpcoesEscPos Padrao { get; } = new();
}

/// <summary>
/// Codificador ESC/POS. Converte <see cref="DocumentoImpressao"/> em bytes; não conversa com
/// dispositivo algum.
/// </summary>
public sealed class CodificadorEscPos
{
    private const byte Esc = 0x1B;
    private const byte Gs = 0x1D;
    private const byte Lf = 0x0A;

    /// <summary>
    /// 576 dots is the widest raster or barcode area the encoder will compute.
    /// </summary>
    private const int LarguraMaximaPontos = 576;
    /// <summary>
    /// Dots taken by one normal-font column; used to turn a column count into a dot width.
    /// </summary>
    private const int PontosPorColuna = 12;
    /// <summary>
    /// `GS v 0` images are sent in bands of at most this many rows.
    /// </summary>
    private const int AlturaFaixaRaster = 256;

    // ESC t n — página de código → número da tabela de caracteres.
    private static readonly Dictionary<int, byte> TabelasEscT = new()
    {
        [437] = 0,
        [850] = 2,
        [860] = 3,
        [863] = 4,
        [865] = 5,
        [1252] = 16,
        [866] = 17,
        [852] = 18,
        [858] = 19,
    };

    static CodificadorEscPos()
    {
        // Code pages such as 860 or 850 are not available in .NET without this provider, so it
        // must be registered before any instance calls `Encoding.GetEncoding`.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    // Cache por instância: caractere → byte na página de código configurada.
    private readonly Dictionary<char, byte> _cache = new();
    /// <summary>
    /// Built with an exception fallback, so a character the code page cannot hold raises an error.
    /// `Converter` relies on that error instead of receiving a silent '?'.
    /// </summary>
    private readonly Encoding _codificacao;
    private readonly OpcoesEscPos _opcoes;
    /// <summary>
    /// The table number sent with `ESC t`, looked up from `TabelasEscT`.
    /// </summary>
    private readonly byte _tabela;

    public CodificadorEscPos(OpcoesEscPos? opcoes = null)
    {
        // A null argument yields the same defaults as `Padrao`.
        _opcoes = opcoes ?? new OpcoesEscPos();
        if (!TabelasEscT.TryGetValue(_opcoes.PaginaCodigo, out _tabela))
        {
            throw new ExcecaoImpressao(
                $"Página de código {_opcoes.PaginaCodigo} não suportada. Use: {string.Join(", ", PaginasSuportadas)}.");
        }

        // Only reached for page numbers present in `TabelasEscT`.
        _codificacao = Encoding.GetEncoding(
            _opcoes.PaginaCodigo,
            EncoderFallback.ExceptionFallback,
            DecoderFallback.ReplacementFallback);
    }

    /// <summary>
    /// Sorted only for the error message and callers; the dictionary order is not meaningful.
    /// </summary>
    public static IEnumerable<int> PaginasSuportadas => TabelasEscT.Keys.Order();

    /// <summary>
    /// For example, 48 columns give 576 dots and 32 columns give 384. Zero columns clamp up to 8,
    /// which keeps `ProcessadorLogo.Processar`'s minimum of 8 satisfied.
    /// </summary>
    public static int LarguraImprimivel(int colunasFonteNormal) =>
        Math.Clamp(colunasFonteNormal * PontosPorColuna, 8, LarguraMaximaPontos);

    public byte[] Codificar(IEnumerable<DocumentoImpressao> documentos)
    {
        using var ms = new MemoryStream();
        // `ESC @` resets the printer to its power-on state once for the whole batch.
        Escrever(ms, Esc, 0x40);
        // Seleciona a página de código antes de qualquer byte de texto.
        Escrever(ms, Esc, (byte)'t', _tabela);
        foreach (var documento in documentos)
        {
            foreach (var bloco in documento.Blocos)
            {
                // Each document passes its own column count, so documents of different widths can
                // share one stream.
                CodificarBloco(ms, bloco, documento.ColunasFonteNormal);
            }
        }

        return ms.ToArray();
    }

    /// <summary>
    /// Single-document convenience overload; it still emits the reset and table selection.
    /// </summary>
    public byte[] Codificar(DocumentoImpressao documento) => Codificar([documento]);

    private void CodificarBloco(Stream saida, BlocoImpressao bloco, int colunasNormal)
    {
        switch (bloco)
        {
            case BlocoTexto texto:
                AplicarEstilo(saida, texto.Estilo);
                foreach (var linha in texto.Linhas)
                {
                    // Each line is encoded character by character through `Byte`, so unsupported
                    // characters degrade instead of failing.
                    EscreverTexto(saida, SemEspacosFinais(linha, texto.Estilo));
                    saida.WriteByte(Lf);
                }

                RestaurarEstilo(saida);
                break;
            case BlocoLinhaEmBranco emBranco:
                // A normal-size blank line needs only a line feed. Other sizes apply the font
                // first, because the line height follows the selected size.
                if (emBranco.Tamanho == TamanhoFonte.Normal)
                {
                    saida.WriteByte(Lf);
                    break;
                }

                AplicarEstilo(saida, new EstiloTexto(false, false, false, emBranco.Tamanho, Alinhamento.Esquerda));
                saida.WriteByte(Lf);
                RestaurarEstilo(saida);
                break;
            case BlocoSeparador sep:
                AplicarEstilo(saida, sep.Estilo);
                EscreverTexto(saida, new string(sep.Caractere, sep.Colunas));
                saida.WriteByte(Lf);
                RestaurarEstilo(saida);
                break;
            case BlocoLogo logo:
                CodificarLogo(saida, logo, colunasNormal);
                break;
            case BlocoCodigoBarras codigo:
                CodificarCodigoBarras(saida, codigo, colunasNormal);
                break;
            case BlocoCorte corte:
                // The enum's default value produces no bytes, not even the feed.
                if (corte.Tipo == default)
                {
                    break;
                }

                if (_opcoes.LinhasAvancoAntesDoCorte > 0)
                {
                    // `ESC d n` feeds n lines so the last printed line clears the cutter before
                    // `GS V`.
                    Escrever(saida, Esc, (byte)'d', (byte)Math.Min(255, _opcoes.LinhasAvancoAntesDoCorte));
                }

                Escrever(saida,
                    Gs,
                    (byte)'V',
                    (byte)(corte.Tipo == TipoCorte.Parcial ? 1 : 0)); // Full=0, Partial=1
                break;
        }
    }

    private static string SemEspacosFinais(string linha, EstiloTexto estilo)
    {
        // Com sublinhado os espaços finais fazem parte do traço e são mantidos.
        if (!estilo.Sublinhado)
        {
            return linha.TrimEnd(' ');
        }

        return linha;
    }

    private static void AplicarEstilo(Stream saida, EstiloTexto estilo)
    {
        // ESC a — selecionar alinhamento (1B 61 0=esquerda)
        Escrever(saida, Esc, 0x61, 0);
        // ESC M — seleção de fonte (1 = Fonte B).
        if (estilo.Tamanho == TamanhoFonte.Pequena)
        {
            // `ESC M 1` selects the smaller font B.
            Escrever(saida, Esc, (byte)'M', 1);
        }

        if (estilo.Negrito)
        {
            // ESC E n — negrito — 1B 45 01
            Escrever(saida, Esc, (byte)'E', 1);
        }

        if (estilo.Sublinhado)
        {
            // ESC - n — sublinhado.
            Escrever(saida, Esc, (byte)'-', 1);
        }

        // GS ! n — tamanho do caractere (altura e largura dobradas).
        if (estilo.Tamanho == TamanhoFonte.Grande)
        {
            // 0x11 sets both the width and the height multiplier to 2.
            Escrever(saida, Gs, (byte)'!', 0x11);
        }
    }

    /// <summary>
    /// Turns off every attribute `AplicarEstilo` can set, in one fixed sequence, whatever was
    /// actually applied.
    /// </summary>
    private static void RestaurarEstilo(Stream saida)
    {
        // ESC E 0 — desliga negrito.
        Escrever(saida, Esc, (byte)'E', 0);
        // ESC - 0 — desliga sublinhado.
        Escrever(saida, Esc, (byte)'-', 0);
        // GS ! 0 — tamanho normal.
        Escrever(saida, Gs, (byte)'!', 0);
        // ESC M 0 — Fonte A.
        Escrever(saida, Esc, (byte)'M', 0);
    }

    private void CodificarLogo(Stream saida, BlocoLogo logo, int colunasNormal)
    {
        // Horizontal alignment is baked into the raster by `ProcessadorLogo` through a left
        // offset. That is why the printer alignment is forced to left here.
        var raster = ProcessadorLogo.Processar(
            logo.Imagem,
            LarguraImprimivel(colunasNormal),
            logo.Largura,
            logo.Altura,
            logo.Alinhamento,
            _opcoes.DitheringLogo);
        // ESC a — 1B 61 00
        Escrever(saida, Esc, (byte)'a', 0);
        EscreverRaster(saida, raster);
        saida.WriteByte(Lf);
    }

    internal static void EscreverRaster(Stream saida, RasterMonocromatico raster)
    {
        // GS v 0 m xL xH yL yH d1...dk. Imprime o bitmap em faixas de no máximo 256 linhas: cada
        // faixa repete o cabeçalho da imagem.
        for (var y = 0; y < raster.Altura; y += AlturaFaixaRaster)
        {
            // For example, a 600-row raster is sent as bands of 256, 256 and 88 rows.
            var altura = Math.Min(AlturaFaixaRaster, raster.Altura - y);
            Escrever(
                saida,
                Gs,
                (byte)'v',
                (byte)'0',
                0,
                (byte)(raster.BytesPorLinha & 0xFF),
                (byte)(raster.BytesPorLinha >> 8),
                (byte)(altura & 0xFF),
                (byte)(altura >> 8));
            // Each band copies its own row slice from the flat data, starting at row y.
            saida.Write(raster.Dados, y * raster.BytesPorLinha, altura * raster.BytesPorLinha);
        }
    }

    private void CodificarCodigoBarras(Stream saida, BlocoCodigoBarras codigo, int colunasNormal)
    {
        // Validation runs first, so the value is assumed valid below, including at least 12
        // characters for EAN-13.
        SimbologiaCodigoBarras.Validar(codigo.Tipo, codigo.Valor);
        var mensagem = new List<byte>();
        if (codigo.Tipo == TipoCodigoBarras.Ean13)
        {
            // Tipo 67 codifica os 12 dígitos; o DV é calculado pela impressora.
            mensagem.AddRange([Gs, 0x6B, 0x43, 12]);
            mensagem.AddRange(Encoding.ASCII.GetBytes(codigo.Valor[..12]));
        }
        else
        {
            // Tipo 73 (CODE128) com o conjunto B; "{" é escapado como "{{".
            var payload = Encoding.ASCII.GetBytes("{B" + codigo.Valor.Replace("{", "{{"));
            mensagem.AddRange([Gs, 0x6B, 0x49, (byte)payload.Length]);
            mensagem.AddRange(payload);
        }

        // The module width is computed from the symbology, the value, any requested width and the
        // printable dots.
        var larguraModulo = SimbologiaCodigoBarras.LarguraModulo(
            codigo.Tipo,
            codigo.Valor,
            codigo.LarguraModulo,
            LarguraImprimivel(colunasNormal));
        var alturaModulos = codigo.Altura ?? Math.Clamp(_opcoes.AlturaCodigoBarras, 1, 255);

        Escrever(saida, Esc, (byte)'a', ByteAlinhamento(codigo.Alinhamento));
        // GS H 2 — texto legível abaixo do código.
        Escrever(saida, Gs, (byte)'H', 2);
        // `GS f 1` selects font B for the human-readable text; `GS h` and `GS w` then set bar
        // height and module width.
        Escrever(saida, Gs, (byte)'f', 1);
        Escrever(saida, Gs, (byte)'h', (byte)alturaModulos);
        Escrever(saida, Gs, (byte)'w', (byte)larguraModulo);
        saida.Write(mensagem.ToArray());
        saida.WriteByte(Lf);
        // Alignment is put back to left so later blocks start from the default.
        Escrever(saida, Esc, (byte)'a', 0);
    }

    /// <summary>
    /// Standard EAN-13 weighting, where digits at even indexes weigh 1 and odd ones weigh 3. For
    /// example, "123456789012" sums to 92, giving (10-2)%10 = 8. Characters beyond the twelfth are
    /// ignored.
    /// </summary>
    public static int DigitoVerificadorEan13(string dozeDigitos)
    {
        int soma = 0;
        for (int i = 0; i < 12; i++)
        {
            soma += (dozeDigitos[i] - '0') * (i % 2 == 0 ? 1 : 3);
        }

        return (10 - (soma % 10)) % 10;
    }

    /// <summary>
    /// Returns the text as the printer will show it. Each non-ASCII character goes through the same
    /// `Byte` mapping used for output; a high byte is decoded back through the code page, while an
    /// ASCII fallback such as '?' or an unaccented letter appears as itself.
    /// </summary>
    internal string ComoImpresso(string texto)
    {
        var builder = new StringBuilder(texto.Length);
        foreach (var caractere in texto)
        {
            if (caractere < 128)
            {
                builder.Append(caractere);
                continue;
            }

            var convertido = Byte(caractere);
            builder.Append(convertido >= 128
                ? _codificacao.GetString([convertido])[0]
                : (char)convertido);
        }

        return builder.ToString();
    }

    private static byte ByteAlinhamento(Alinhamento alinhamento) =>
        alinhamento switch
        {
            Alinhamento.Centro => 1,
            Alinhamento.Direita => 2,
            _ => 0,
        };

    private void EscreverTexto(Stream saida, string texto)
    {
        foreach (var ch in texto)
        {
            saida.WriteByte(Byte(ch));
        }
    }

    /// <summary>
    /// Results are cached per character, including the '?' fallback, so each distinct character is
    /// encoded at most once per instance.
    /// </summary>
    private byte Byte(char caractere)
    {
        if (caractere < 128)
        {
            return (byte)caractere; // ASCII puro nunca precisa de conversão.
        }

        if (_cache.TryGetValue(caractere, out var cacheado))
        {
            return cacheado;
        }

        // Sem equivalente na página de código, tenta a letra sem acento e por fim '?'.
        var convertido = Converter(caractere.ToString());
        // Fallback order: the exact character, then its base letter without the accent, then '?'.
        byte resultado = convertido ?? Converter(RemoverAcento(caractere)) ?? (byte)'?';

        _cache[caractere] = resultado;
        return resultado;
    }

    private byte? Converter(string texto)
    {
        // Only single, non-surrogate characters are tried; surrogate halves cannot be encoded
        // alone.
        if (texto.Length != 1 || char.IsSurrogate(texto[0]))
        {
            return null;
        }

        try
        {
            var bytes = _codificacao.GetBytes(texto);
            // Any multi-byte result is rejected, because one printer byte must stand for one
            // character.
            return bytes.Length == 1 ? bytes[0] : null;
        }
        catch (EncoderFallbackException)
        {
            return null;
        }
    }

    private static string RemoverAcento(char caractere)
    {
        if (char.IsSurrogate(caractere))
        {
            return "?";
        }

        // FormD splits an accented letter into a base letter followed by combining marks, and the
        // base is kept. A result that starts with a mark has no usable base, so '?' is returned.
        var decomposto = caractere.ToString().Normalize(NormalizationForm.FormD);
        return decomposto.Length > 0
               && CharUnicodeInfo.GetUnicodeCategory(decomposto[0]) != UnicodeCategory.NonSpacingMark
            ? decomposto[0].ToString()
            : "?";
    }

    /// <summary>
    /// Writes the bytes exactly as given, with no encoding step.
    /// </summary>
    private static void Escrever(Stream saida, params ReadOnlySpan<byte> bytes) => saida.Write(bytes);
}
