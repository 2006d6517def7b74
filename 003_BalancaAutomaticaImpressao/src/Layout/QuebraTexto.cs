using System.Globalization;
using System.Text;
using BalancaAutomatica.Impressao.Documento;
using BalancaAutomatica.Impressao.Layout.Grade;

namespace BalancaAutomatica.Impressao.Layout;

// Utilitários de texto compartilhados pelos layouts: normalização para caracteres
// imprimíveis, quebra linha a linha e alinhamento.
internal static class QuebraTexto
{
    // Espaço inquebrável: a quebra por palavras não separa o texto nele. Ao desenhar a
    // grade ele é trocado por um espaço comum.
    public const char EspacoInquebravel = '\u00A0';

    // Quebra de linha forçada dentro de um texto: o trecho seguinte começa em uma nova
    // linha. Útil para letreiros com várias linhas; não é um recorte por limite de coluna.
    public const char QuebraForcada = '\n';

    // Outros espaços inquebráveis Unicode, tratados como EspacoInquebravel.
    private const char EspacoFigura = '\u2007';
    private const char EspacoEstreitoInquebravel = '\u202F';

    // Troca qualquer caractere que a impressora não suportaria por um caractere
    // imprimível equivalente, antes do texto ser separado em linhas.
    // Um par substituto (emoji) vira "?". Cada sequência de espaços quebráveis, incluindo
    // quebras de linha, vira um único espaço comum entre caracteres imprimíveis; os do
    // início e do fim são descartados. Os demais caracteres seguem a regra de Imprimivel.
    // O resultado é recomposto na forma normalizada C.
    public static string Normalizar(string texto)
    {
        if (string.IsNullOrEmpty(texto))
        {
            return string.Empty;
        }

        var builder = new StringBuilder(texto.Length);
        var temEspacoQuebravelPendente = false;
        for (int i = 0; i < texto.Length; i++)
        {
            var caractere = texto[i];

            // A valid surrogate pair becomes a single "?" and the low half is skipped; a lone
            // surrogate falls through to Imprimivel, which also yields "?".
            if (char.IsHighSurrogate(caractere) && i + 1 < texto.Length &&
                char.IsLowSurrogate(texto[i + 1]))
            {
                caractere = '?';
                i++;
            }
            else if (EhEspacoQuebravel(caractere))
            {
                // A run of breakable spaces collapses to one pending space, and only when
                // something was already written, so leading spaces vanish and trailing ones never
                // get appended.
                temEspacoQuebravelPendente = builder.Length > 0;
                continue;
            }
            else if (Imprimivel(caractere) is char convertido)
            {
                caractere = convertido;
            }
            else
            {
                continue;
            }

            if (temEspacoQuebravelPendente)
            {
                builder.Append(' ');
            }

            temEspacoQuebravelPendente = false;
            builder.Append(caractere);
        }

        // Recomposition to form C runs after filtering, so a base letter and its combining mark
        // become one char when a precomposed form exists, keeping lengths closer to printed
        // columns.
        return builder.ToString().Normalize(NormalizationForm.FormC);
    }

    // Converte um único caractere em uma representação imprimível pela impressora. Espaços
    // inquebráveis viram EspacoInquebravel, os demais espaços viram espaço comum, um
    // substituto isolado vira "?" e caracteres de controle/formatação são descartados;
    // qualquer outro caractere passa intacto. Devolve nulo quando o caractere deve ser
    // ignorado.
    public static char? Imprimivel(char caractere)
    {
        if (char.IsSurrogate(caractere))
        {
            return '?';
        }

        // Checked before IsWhiteSpace, since these chars are whitespace too and would otherwise
        // become a breakable space.
        if (caractere is EspacoInquebravel or EspacoFigura
            or EspacoEstreitoInquebravel)
        {
            return EspacoInquebravel;
        }

        if (char.IsWhiteSpace(caractere))
        {
            return ' ';
        }

        if (char.IsControl(caractere) ||
            char.GetUnicodeCategory(caractere) == UnicodeCategory.Format)
        {
            return null;
        }

        return caractere;
    }

    private static bool EhEspacoQuebravel(char caractere) =>
        char.IsWhiteSpace(caractere)
        && caractere is not (EspacoInquebravel or EspacoFigura or EspacoEstreitoInquebravel);

    /// <summary>
    /// Splits on forced breaks first, then wraps each segment; justified text is cut at fixed
    /// width, other alignments by words. Returns an empty list for empty text or width 0 or less.
    /// </summary>
    public static List<string> Quebrar(string texto, int largura, bool justificado)
    {
        if (string.IsNullOrEmpty(texto) || largura <= 0)
        {
            return new List<string>();
        }

        var linhas = new List<string>();
        foreach (var trecho in texto.Split(QuebraForcada))
        {
            var quebradas = justificado
                ? PartirPorTamanho(trecho, largura)
                : QuebrarPorPalavras(trecho, largura);

            // An empty segment, such as two consecutive forced breaks, still keeps a blank line so
            // the vertical spacing survives.
            if (quebradas.Count == 0)
            {
                linhas.Add(string.Empty);
                continue;
            }

            linhas.AddRange(quebradas);
        }

        return linhas;
    }

    // Largura natural de um texto que ainda não foi quebrado: o trecho mais longo delimitado
    // pelas quebras forçadas. Usado nas colunas automáticas, que abrem na largura do seu
    // conteúdo natural em vez de se expandirem até a página inteira.
    public static int LarguraNatural(string texto)
    {
        // Split always returns at least one element, so Max never sees an empty sequence;
        // "ab\ncde" gives 3.
        return texto.Split(QuebraForcada).Max(trecho => trecho.Length);
    }

    private static List<string> QuebrarPorPalavras(string texto, int largura)
    {
        // Words longer than the width are cut first, so no piece ever exceeds largura and every
        // line fits.
        var pedacos = texto.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .SelectMany(palavra => PartirPorTamanho(palavra, largura));

        var linhas = new List<string>();
        var atual = new StringBuilder();

        foreach (var pedaco in pedacos)
        {
            if (atual.Length == 0)
            {
                atual.Append(pedaco);
                continue;
            }

            // The +1 counts the joining space: with width 10, "abcd" plus "efghi" needs 10 and
            // fits, "efghij" needs 11 and wraps.
            if (atual.Length + pedaco.Length + 1 > largura)
            {
                linhas.Add(atual.ToString());
                atual.Clear().Append(pedaco);
                continue;
            }

            atual.Append(' ').Append(pedaco);
        }

        if (atual.Length > 0)
        {
            linhas.Add(atual.ToString());
        }

        return linhas;
    }

    /// <summary>
    /// Cuts into blocks of exactly largura chars, skipping spaces at the start of a block and
    /// trimming its ends, so a block may come out shorter than the width.
    /// </summary>
    private static List<string> PartirPorTamanho(string texto, int largura)
    {
        var linhas = new List<string>();
        var atual = new StringBuilder();

        foreach (var caractere in texto)
        {
            if (atual.Length == largura)
            {
                linhas.Add(atual.ToString().Trim(' '));
                atual.Clear();
            }

            if (atual.Length == 0 && caractere == ' ')
            {
                continue;
            }

            atual.Append(caractere);
        }

        if (atual.Length > 0)
        {
            linhas.Add(atual.ToString().Trim(' '));
        }

        return linhas;
    }

    // Preenche a linha até a largura desejada respeitando o alinhamento horizontal.
    public static string AlinharHorizontal(
        string texto,
        int largura,
        Alinhamento alinhamento,
        char preenchimento)
    {
        if (texto.Length >= largura)
        {
            return texto;
        }

        return alinhamento switch
        {
            Alinhamento.Centro => texto
                .PadLeft((largura - texto.Length) / 2 + texto.Length, preenchimento)
                .PadRight(largura, preenchimento),
            Alinhamento.Direita => texto.PadLeft(largura, preenchimento),
            _ => texto.PadRight(largura, preenchimento),
        };
    }

    // Distribui linhas vazias dentro da altura da célula conforme o alinhamento vertical.
    public static List<string> AlinharVertical(
        List<string> linhas,
        int altura,
        AlinhamentoVertical alinhamento)
    {
        switch (alinhamento)
        {
            case AlinhamentoVertical.Meio:
                // Padding alternates starting at the top, so an odd surplus leaves one more blank
                // line above. The list is changed in place.
                var colocarNoTopo = true;
                while (linhas.Count < altura)
                {
                    if (colocarNoTopo)
                    {
                        linhas.Insert(0, string.Empty);
                    }
                    else
                    {
                        linhas.Add(string.Empty);
                    }

                    colocarNoTopo = !colocarNoTopo;
                }

                break;
            // Top alignment falls through and adds nothing; the caller trims at the height.
            case AlinhamentoVertical.Base:
                while (linhas.Count < altura)
                {
                    linhas.Insert(0, string.Empty);
                }

                break;
        }

        return linhas;
    }
}
