/*
 * Lays out a grid of text cells on a character canvas and returns one string per printed row.
 * Renderizar first marks which border lines at least one cell uses and subtracts the vertical ones
 * from the requested width. It then sizes the columns in CalcularLarguras, which sets Fixa and
 * Automatica widths, shares the remainder among the other columns by weight, then calls
 * GarantirColunasComTexto and Ajustar. Rows are sized next in CalcularAlturas, which needs the
 * column widths. Finally it computes border and content offsets, draws each cell's borders and
 * content in list order, and cuts every row to the requested width.
 */
using BalancaAutomatica.Impressao.Documento;

namespace BalancaAutomatica.Impressao.Layout.Grade;

// Grade de textos com colunas e linhas. A quantidade de colunas e linhas não tem limite:
// quem monta a grade escolhe quantas são e o tamanho de cada uma, e a grade desenha cada
// espaço conforme esses tamanhos, em qualquer largura de página. Um espaço que vale para
// várias colunas ou várias linhas ao mesmo tempo não é suportado: cada célula é um
// retângulo de uma coluna e uma linha.
//
// As colunas e linhas dela são as listas `Colunas`, `Linhas` e `Celulas`, todas
// acessíveis de fora.
internal sealed class Grade
{
    // Limite para a largura de uma coluna ou a altura de uma linha.
    internal const int DimensaoMaxima = 1000;

    public List<DefinicaoLinha> Linhas { get; } = new();

    public List<DefinicaoColuna> Colunas { get; } = new();

    /// <summary>
    /// Cells whose Linha or Coluna falls outside Linhas or Colunas are ignored when rendering. When
    /// two cells share a border position, the one later in this list draws over the earlier one.
    /// </summary>
    public List<CelulaGrade> Celulas { get; } = new();

    // largura é a largura total de cada linha impressa, em caracteres. As posições
    // ocupadas por bordas verticais são descontadas antes de dividir o espaço entre as
    // colunas, que são ajustadas para ocupar exatamente o restante sempre que possível.
    public List<string> Renderizar(int largura)
    {
        int nColunas = Colunas.Count;
        int nLinhas = Linhas.Count;

        // An empty grid or a non-positive width yields no rows at all.
        if (nColunas == 0 || nLinhas == 0 || largura <= 0)
        {
            return new List<string>();
        }

        var celulas = Celulas
            .Where(c => c.Coluna >= 0 && c.Coluna < nColunas
                     && c.Linha >= 0 && c.Linha < nLinhas)
            .ToList();

        // Uma borda só vale se ao menos uma célula usar o lado dela
        var bordaVertical = new bool[nColunas + 1];
        // Index i is the border line before row i (for bordaVertical, before column i), and index
        // n is the closing line. A cell's right or bottom border is therefore the same slot as its
        // neighbour's left or top border.
        var bordaHorizontal = new bool[nLinhas + 1];

        foreach (var celula in celulas)
        {
            if (celula.Bordas.Esquerda != null)
            {
                bordaVertical[celula.Coluna] = true;
            }

            if (celula.Bordas.Direita != null)
            {
                bordaVertical[celula.Coluna + 1] = true;
            }

            if (celula.Bordas.Topo != null)
            {
                bordaHorizontal[celula.Linha] = true;
            }

            if (celula.Bordas.Base != null)
            {
                bordaHorizontal[celula.Linha + 1] = true;
            }
        }

        // Each used vertical border costs one character. For example, width 20 with two columns
        // whose cells all have left and right borders marks three slots, leaving 17 for content.
        int larguraDisponivel = largura - bordaVertical.Count(v => v);

        var larguras = CalcularLarguras(celulas, larguraDisponivel);
        // Heights are computed after widths because automatic rows wrap each cell's text at its
        // column's width.
        var alturas = CalcularAlturas(celulas, larguras);

        var xBorda = new int[nColunas + 1];
        var xConteudo = new int[nColunas];

        int x = 0;
        for (int i = 0; i < nColunas; i++)
        {
            // -1 marks a border line that no cell uses. Desenhar skips negative positions, so that
            // line takes no space and nothing is drawn there.
            xBorda[i] = bordaVertical[i] ? x++ : -1;
            xConteudo[i] = x;
            x += larguras[i];
        }

        xBorda[nColunas] = bordaVertical[nColunas] ? x++ : -1;
        // The canvas is at least the requested width, so the final cut never runs past a row. If
        // Ajustar could not shrink the columns enough, x is larger, and the excess is drawn but
        // cut off.
        var larguraTela = Math.Max(x, largura);

        var yBorda = new int[nLinhas + 1];
        var yConteudo = new int[nLinhas];

        int y = 0;
        for (int i = 0; i < nLinhas; i++)
        {
            yBorda[i] = bordaHorizontal[i] ? y++ : -1;
            yConteudo[i] = y;
            y += alturas[i];
        }

        yBorda[nLinhas] = bordaHorizontal[nLinhas] ? y++ : -1;

        var alturaTela = y;
        var tela = new char[alturaTela][];

        for (int i = 0; i < alturaTela; i++)
        {
            tela[i] = Enumerable.Repeat(' ', larguraTela).ToArray();
        }

        foreach (var celula in celulas)
        {
            var bordas = celula.Bordas;

            int colunaEsquerda = xConteudo[celula.Coluna];
            int colunaDireita = colunaEsquerda + larguras[celula.Coluna] - 1;
            int linhaTopo = yConteudo[celula.Linha];
            int linhaBase = linhaTopo + alturas[celula.Linha] - 1;

            int colunaBordaEsquerda = xBorda[celula.Coluna];
            int colunaBordaDireita = xBorda[celula.Coluna + 1];
            int linhaBordaTopo = yBorda[celula.Linha];
            int linhaBordaBase = yBorda[celula.Linha + 1];

            // Corners, then edges, then content are drawn for each cell. The next cell in the list
            // can overwrite characters on shared border lines.
            Desenhar(tela, linhaBordaTopo, colunaBordaEsquerda, bordas.SuperiorEsquerda);
            Desenhar(tela, linhaBordaTopo, colunaBordaDireita, bordas.SuperiorDireita);
            Desenhar(tela, linhaBordaBase, colunaBordaEsquerda, bordas.InferiorEsquerda);
            Desenhar(tela, linhaBordaBase, colunaBordaDireita, bordas.InferiorDireita);

            // The top and bottom edges span only the content columns, so the positions where
            // border lines cross get only corner characters.
            for (int colunaTela = colunaEsquerda; colunaTela <= colunaDireita; colunaTela++)
            {
                Desenhar(tela, linhaBordaTopo, colunaTela, bordas.Topo);
                Desenhar(tela, linhaBordaBase, colunaTela, bordas.Base);
            }

            for (int linhaTela = linhaTopo; linhaTela <= linhaBase; linhaTela++)
            {
                Desenhar(tela, linhaTela, colunaBordaEsquerda, bordas.Esquerda);
                Desenhar(tela, linhaTela, colunaBordaDireita, bordas.Direita);
            }

            DesenharConteudo(
                tela,
                celula,
                colunaEsquerda,
                larguras[celula.Coluna],
                linhaTopo,
                alturas[celula.Linha]
            );
        }

        // Each row is cut to the requested width, and anything beyond it is dropped.
        return tela.Select(linha => new string(linha, 0, largura)).ToList();
    }

    private static void Desenhar(char[][] tela, int linha, int coluna, char? caractere)
    {
        if (caractere is not { } c)
        {
            return;
        }

        // Negative (unused border) or out-of-canvas positions are skipped without drawing.
        if (linha < 0 || coluna < 0 || linha >= tela.Length || coluna >= tela[linha].Length)
        {
            return;
        }

        tela[linha][coluna] = c;
    }

    private static void DesenharConteudo(
        char[][] tela,
        CelulaGrade celula,
        int x0,
        int largura,
        int y0,
        int altura)
    {
        if (largura <= 0 || altura <= 0)
        {
            return;
        }

        // The fill covers the whole content area first. Text padding uses the same character, so
        // the background stays continuous around the text.
        if (celula.Preenchimento is { } fundo)
        {
            for (int i = y0; i < y0 + altura; i++)
            {
                for (int j = x0; j < x0 + largura; j++)
                {
                    tela[i][j] = fundo;
                }
            }
        }

        // O texto pode ocupar mais de uma linha: cada trecho separado por quebra forçada
        // começa em uma linha própria e cada um é recortado à parte.
        var trechos = QuebraTexto.Quebrar(
            celula.Valor,
            largura,
            celula.AlinhamentoHorizontal == Alinhamento.Justificado
        );

        // Non-breaking spaces only keep words together during wrapping; they are printed as plain
        // spaces.
        var linhas = trechos
            .Select(l => l.Replace(QuebraTexto.EspacoInquebravel, ' '))
            .Select(l => QuebraTexto.AlinharHorizontal(
                l,
                largura,
                celula.AlinhamentoHorizontal,
                celula.Preenchimento ?? ' '))
            .ToList();

        // AlinharVertical only adds blank lines. When there are more lines than altura, the loop
        // below drops the ones past the bottom.
        linhas = QuebraTexto.AlinharVertical(linhas, altura, celula.AlinhamentoVertical);

        for (int l = 0; l < linhas.Count && l < altura; l++)
        {
            var linha = linhas[l];

            // Blank lines added by vertical alignment are skipped, so the fill or spaces already
            // on the canvas show through.
            if (linha.Length == 0)
            {
                continue;
            }

            for (int i = 0; i < linha.Length && i < largura; i++)
            {
                tela[y0 + l][x0 + i] = linha[i];
            }
        }
    }

    private int[] CalcularLarguras(List<CelulaGrade> celulas, int disponivel)
    {
        var larguras = new int[Colunas.Count];
        int pesos = 0;

        // A negative available width, which happens when there are more borders than the requested
        // width, is treated as zero.
        disponivel = Math.Max(0, disponivel);

        for (int c = 0; c < Colunas.Count; c++)
        {
            var definicao = Colunas[c];

            switch (definicao.Tipo)
            {
                case TipoLargura.Fixa:
                    larguras[c] = Limitar(definicao.Largura);
                    break;
                // An automatic width is the longest segment between forced line breaks among the
                // column's cells, counted in chars and capped at DimensaoMaxima. A column with no
                // cells gets 0.
                case TipoLargura.Automatica:
                    larguras[c] = Limitar(celulas
                        .Where(c2 => c2.Coluna == c)
                        .Select(c2 => QuebraTexto.LarguraNatural(c2.Valor))
                        .DefaultIfEmpty(0)
                        .Max()
                    );
                    break;
                // Any type other than Fixa or Automatica gets no width here. Instead, its clamped
                // Largura is added to the total weight.
                default:
                    pesos += Limitar(definicao.Largura);
                    break;
            }
        }

        var restante = disponivel - larguras.Sum();

        if (restante > 0 && pesos > 0)
        {
            for (int c = 0; c < Colunas.Count; c++)
            {
                if (Colunas[c].Tipo == TipoLargura.Proporcional)
                {
                    // Each proportional column gets its share of what the fixed and automatic
                    // columns leave, rounded down. The long cast keeps the product from
                    // overflowing. For example, weights 1 and 2 with 17 left give 5 and 11, and
                    // Ajustar later hands the lost 1 to column 0.
                    larguras[c] += (int)((long)Limitar(Colunas[c].Largura) * restante / pesos);
                }
            }
        }

        // This runs before Ajustar, so any column it widens to 1 is included when the total is
        // trimmed or padded to the available width.
        GarantirColunasComTexto(celulas, larguras, disponivel);
        Ajustar(larguras, disponivel);

        return larguras;
    }

    private static int Limitar(int valor)
    {
        return Math.Clamp(valor, 0, DimensaoMaxima);
    }

    private void GarantirColunasComTexto(List<CelulaGrade> celulas, int[] larguras, int disponivel)
    {
        // Candidates are zero-width columns holding at least one non-empty cell. Fixed or
        // proportional columns declared with a width of zero or less are excluded and stay hidden.
        var colunas = Enumerable.Range(0, larguras.Length)
            .Where(coluna => larguras[coluna] == 0
                && Colunas[coluna] is not { Tipo: TipoLargura.Fixa or TipoLargura.Proporcional, Largura: <= 0 }
                && celulas.Any(c => c.Coluna == coluna && c.Valor.Length > 0))
            .ToList();

        // Either all candidates get width 1 or none do. Nothing changes when the count of already
        // nonzero columns plus the candidates exceeds the available width.
        if (colunas.Count == 0 || larguras.Count(l => l > 0) + colunas.Count > disponivel)
        {
            return;
        }

        foreach (var coluna in colunas)
        {
            larguras[coluna] = 1;
        }
    }

    /// <summary>
    /// Makes the widths sum to exactly disponivel when possible, first by shrinking and then by
    /// growing.
    /// </summary>
    private static void Ajustar(int[] larguras, int disponivel)
    {
        var total = larguras.Sum();

        // Each pass takes one character from every column wider than 1, left to right, and stops
        // as soon as the total fits. No column is shrunk below 1. If nothing can shrink, the total
        // stays over.
        while (total > disponivel)
        {
            var reduziu = false;

            for (int i = 0; i < larguras.Length && total > disponivel; i++)
            {
                if (larguras[i] > 1)
                {
                    larguras[i]--;
                    total--;
                    reduziu = true;
                }
            }

            if (!reduziu)
            {
                break;
            }
        }

        var indice = 0;

        // The surplus is handed out one character at a time, round-robin from column 0, so earlier
        // columns end at most one wider. Zero-width columns grow here too.
        while (total < disponivel)
        {
            larguras[indice]++;
            total++;
            indice = (indice + 1) % larguras.Length;
        }
    }

    /// <summary>
    /// A Fixa row uses its clamped Altura, even when that is 0. Any other row is as tall as the
    /// largest wrapped line count among its cells, with a minimum of 1.
    /// </summary>
    private int[] CalcularAlturas(List<CelulaGrade> celulas, int[] larguras)
    {
        var alturas = new int[Linhas.Count];

        for (int l = 0; l < Linhas.Count; l++)
        {
            var definicao = Linhas[l];

            // Wrapping here uses the same width and justified flag as DesenharConteudo, so the
            // counted lines match what gets drawn.
            alturas[l] = definicao.Tipo == TipoAltura.Fixa
                ? Limitar(definicao.Altura)
                : celulas
                    .Where(c => c.Linha == l)
                    .Select(c => QuebraTexto.Quebrar(
                        c.Valor,
                        larguras[c.Coluna],
                        c.AlinhamentoHorizontal == Alinhamento.Justificado
                    ).Count)
                    .Append(1)
                    .Max();
        }

        return alturas;
    }
}
