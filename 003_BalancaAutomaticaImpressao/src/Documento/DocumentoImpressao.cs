using System.Text;

namespace BalancaAutomatica.Impressao.Documento;

/// <summary>
/// Um documento completo na largura nativa da impressora térmica. <see cref="ColunasFonteNormal"/> é a
/// largura impressa da fonte normal em caracteres — <see cref="TamanhoFonte.Pequena"/>/<see cref="TamanhoFonte.Grande"/>
/// derivam dela via <see cref="Colunas"/> (pequena = 4/3; grande = metade, no mínimo 1).
/// </summary>
public sealed class DocumentoImpressao(int colunasFonteNormal, IReadOnlyList<BlocoImpressao> blocos)
{
    /// <summary>
    /// Zero or negative is rejected, so the Colunas divisions always get a positive base.
    /// </summary>
    public int ColunasFonteNormal { get; } = colunasFonteNormal is >= 1
        ? colunasFonteNormal
        : throw new ArgumentOutOfRangeException(nameof(colunasFonteNormal));

    public IReadOnlyList<BlocoImpressao> Blocos { get; } = blocos;

    /// <summary>
    /// Multiplying before dividing keeps precision: 48 normal gives 64 small and 24 large. With 1
    /// normal, large stays at 1.
    /// </summary>
    public static int Colunas(TamanhoFonte tamanho, int colunasFonteNormal) => tamanho switch
    {
        TamanhoFonte.Pequena => colunasFonteNormal * 4 / 3,
        TamanhoFonte.Grande => Math.Max(1, colunasFonteNormal / 2),
        _ => colunasFonteNormal,
    };

    /// <summary>
    /// Versão em texto plano pra exibir na tela. Logo, código de barras e corte são representados por
    /// linhas descritivas.
    /// </summary>
    public string ParaTextoPlano()
    {
        StringBuilder sb = new();
        // The preview is always laid out in normal-font columns, whatever size each block uses.
        int largura = ColunasFonteNormal;
        foreach (BlocoImpressao bloco in Blocos)
        {
            switch (bloco)
            {
                case BlocoTexto texto:
                    foreach (string linha in texto.Linhas)
                    {
                        // Trailing spaces are cut first so they are not printed as padding.
                        sb.AppendLine(Reposicionar(linha.TrimEnd(), texto.Estilo.Tamanho, largura));
                    }
                    break;
                // Tamanho is ignored here; every blank line is one preview line.
                case BlocoLinhaEmBranco:
                    sb.AppendLine();
                    break;
                case BlocoSeparador separador:
                    // This uses the separator's own Colunas, not the document width, and ignores
                    // its Estilo.
                    sb.AppendLine(new string(separador.Caractere, separador.Colunas));
                    break;
                case BlocoLogo logo:
                    sb.AppendLine(Alinhar("[LOGO]", largura, logo.Alinhamento));
                    break;
                case BlocoCodigoBarras codigo:
                    // Any symbology other than Ean13 is labelled CODE128.
                    string simbologia = codigo.Tipo == TipoCodigoBarras.Ean13 ? "EAN-13" : "CODE128";
                    sb.AppendLine(Alinhar("||||| ||| || ||||| || |||", largura, codigo.Alinhamento)); // barras simuladas
                    sb.AppendLine(Alinhar($"{codigo.Valor} ({simbologia})", largura, codigo.Alinhamento));
                    break;
                case BlocoCorte corte:
                    string descricao = corte.Tipo == TipoCorte.Parcial ? " corte parcial " : " corte total ";
                    sb.AppendLine(Alinhar(descricao, largura, Alinhamento.Centro, '='));
                    break;
            }
        }

        return sb.ToString();
    }

    // Reposiciona a identação à esquerda da linha na proporção entre a largura da fonte normal e a do
    // tamanho pedido.
    private static string Reposicionar(string linha, TamanhoFonte tamanho, int colunasNormal)
    {
        int colunas = Colunas(tamanho, colunasNormal);
        // Normal size, or any size that works out to the same count, passes through unchanged.
        if (colunas == colunasNormal)
        {
            return linha;
        }

        // Só os espaços à esquerda se reposicionam; o texto em si fica intacto.
        int folga = linha.Length - linha.TrimStart(' ').Length;
        // Scales the indent to normal columns. With 48 normal and small (64), 8 spaces become 6;
        // with large (24), 4 become 8.
        return new string(' ', folga * colunasNormal / colunas) + linha[folga..];
    }

    private static string Alinhar(string texto, int largura, Alinhamento alinhamento, char preenchimento = ' ')
    {
        // Text at least as wide as the line is returned whole, never cut.
        if (texto.Length >= largura)
        {
            return texto;
        }

        string alinhado = alinhamento switch
        {
            Alinhamento.Centro => texto.PadLeft((largura - texto.Length) / 2 + texto.Length, preenchimento)
                .PadRight(largura, preenchimento),
            Alinhamento.Direita => texto.PadLeft(largura, preenchimento),
            _ => texto,
        };

        // Space padding on the right is trimmed, but a visible fill like '=' is kept so the cut
        // line spans the full width.
        return preenchimento != ' ' ? alinhado : alinhado.TrimEnd();
    }
}
