using System;
using System.Collections.Generic;
using System.Linq;
using BalancaAutomatica.Impressao.Layout.Grade;

namespace BalancaAutomatica.Impressao.Layout;

/// <summary>
/// As bordas pré-definidas da extensão POS. Grafia kebab-case (HTML/CSS), lida
/// sem diferenciar maiúsculas: <c>all-borders</c>, <c>bottom-border</c>,
/// <c>header-border</c>, <c>inside-borders</c>, <c>inside-horizontal-border</c>,
/// <c>inside-vertical-border</c>, <c>left-border</c>, <c>no-border</c>,
/// <c>outside-borders</c>, <c>right-border</c>, <c>top-border</c>,
/// <c>white-space-border</c>, <c>white-space-vertical-border</c>.
/// </summary>
/// <remarks>
/// Cada estilo <b>modifica</b> as bordas das células de uma <see cref="Grade.Grade"/>.
/// </remarks>
internal static class EstilosBorda
{
    private const char V = '|', H = '-', X = '+';

    /// <summary>
    /// Case-insensitive lookup, so "All-Borders" and "all-borders" select the same style; every
    /// entry mutates borders in place, so later styles overwrite earlier ones cell by cell.
    /// </summary>
    static readonly Dictionary<string, Action<Grade.Grade>> Estilos = new(StringComparer.OrdinalIgnoreCase)
    {
        ["all-borders"] = TodasBordas,
        ["bottom-border"] = BordaInferior,
        ["header-border"] = BordaCabecalho,
        ["inside-borders"] = BordasInternas,
        ["inside-horizontal-border"] = BordaInternaHorizontal,
        ["inside-vertical-border"] = BordaInternaVertical,
        ["left-border"] = BordaEsquerda,
        ["no-border"] = SemBorda,
        ["outside-borders"] = BordasExternas,
        ["right-border"] = BordaDireita,
        ["top-border"] = BordaSuperior,
        ["white-space-border"] = BordaEspacos,
        ["white-space-vertical-border"] = BordaVerticalEspacos
    };

    /// <summary>Nomes dos estilos de borda reconhecidos.</summary>
    public static IEnumerable<string> Nomes => Estilos.Keys;

    /// <summary>Aplica o estilo à grade, se ele existir.</summary>
    public static bool Aplicar(Grade.Grade grade, string nome)
    {
        // Unknown names return false without touching the grid, so attributes that are not border
        // styles pass through harmlessly.
        if (!Estilos.TryGetValue(nome, out var aplicar)) return false;
        aplicar(grade);
        return true;
    }

    /// <summary><b>all-borders</b>: define o mesmo conjunto de bordas em todas as células.</summary>
    static void TodasBordas(Grade.Grade grade)
    {
        foreach (var celula in grade.Celulas)
            celula.Bordas.Definir(V, H, V, H, X, X, X, X);
    }

    /// <summary>
    /// <b>no-border</b>: nenhuma borda em nenhuma célula.
    /// </summary>
    static void SemBorda(Grade.Grade grade)
    {
        // Null means the face or corner is not drawn at all, unlike a space, which still occupies
        // its column.
        foreach (var celula in grade.Celulas) celula.Bordas.Definir(null, null, null, null, null, null, null, null);
    }

    /// <summary>
    /// <b>white-space-border</b>: em vez das linhas, espaços — continua marcando as
    /// divisões, mas invisível.
    /// </summary>
    static void BordaEspacos(Grade.Grade grade)
    {
        // Spaces keep each divider's width, so column text stays where it would sit with visible
        // borders.
        foreach (var celula in grade.Celulas) celula.Bordas.Definir(' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ');
    }

    /// <summary>
    /// <b>white-space-vertical-border</b>: laterais e junções viram espaços; as faces
    /// horizontais (topo e base) ficam sem borda.
    /// </summary>
    static void BordaVerticalEspacos(Grade.Grade grade)
    {
        foreach (var celula in grade.Celulas) celula.Bordas.Definir(' ', null, ' ', null, ' ', ' ', ' ', ' ');
    }

    /// <summary>
    /// <b>bottom-border</b>: fecha a face de baixo do documento — as células da
    /// última linha ganham borda inferior e as junções inferiores ganham a aresta
    /// horizontal.
    /// </summary>
    static void BordaInferior(Grade.Grade grade)
    {
        // Only the last row is touched; other cells keep whatever borders an earlier style set.
        foreach (var celula in grade.Celulas.Where(c => c.Linha == grade.Linhas.Count - 1))
        {
            celula.Bordas.Base = H;
            // Bottom corners take the horizontal stroke rather than a junction, so the line runs
            // straight across with no plus signs.
            celula.Bordas.InferiorDireita = H;
            celula.Bordas.InferiorEsquerda = H;
        }
    }

    /// <summary>
    /// <b>header-border</b>: destaca o cabeçalho — envolve a primeira linha em uma caixa
    /// (bordas nos quatro lados) e fecha a caixa por baixo: a segunda linha ganha a
    /// aresta de topo com junções nas pontas.
    /// </summary>
    static void BordaCabecalho(Grade.Grade grade)
    {
        foreach (var celula in grade.Celulas)
        {
            // The first row is fully boxed with plus-sign corners, replacing any borders it had
            // before.
            if (celula.Linha == 0) celula.Bordas.Definir(V, H, V, H, X, X, X, X);
            // The second row's top edge closes the header box; with a one-row grid no cell matches
            // and only the boxed row remains.
            if (celula.Linha == 1)
            {
                celula.Bordas.Topo = H;
                celula.Bordas.SuperiorEsquerda = X;
                celula.Bordas.SuperiorDireita = X;
            }
        }
    }

    /// <summary>
    /// <b>inside-borders</b>: todas as divisões entre as células, sem as arestas e os
    /// cantos do contorno externo.
    /// </summary>
    static void BordasInternas(Grade.Grade grade)
    {
        foreach (var celula in grade.Celulas)
        {
            var bordas = celula.Bordas;
            // Start from a full box and strip the outline, so the order of the removals below
            // matters.
            bordas.Definir(V, H, V, H, X, X, X, X);
            var topo = celula.Linha == 0;
            var baixo = celula.Linha == grade.Linhas.Count - 1;
            var esq = celula.Coluna == 0;
            var dir = celula.Coluna == grade.Colunas.Count - 1;
            if (topo) bordas.Topo = null;
            if (baixo) bordas.Base = null;
            if (esq) bordas.Esquerda = null;
            if (dir) bordas.Direita = null;
            // Outer corners are removed first, then the corners that still touch an inner divider
            // are rewritten just below.
            if (topo && esq) bordas.SuperiorEsquerda = null;
            if (topo && dir) bordas.SuperiorDireita = null;
            if (baixo && esq) bordas.InferiorEsquerda = null;
            if (baixo && dir) bordas.InferiorDireita = null;
            // A top-row corner that is not on the left edge sits where an inner vertical meets the
            // outline, so it keeps the vertical stroke only.
            if (topo && !esq) bordas.SuperiorEsquerda = V;
            if (baixo && !esq) bordas.InferiorEsquerda = V;
            // A left or right corner below the first row meets an inner horizontal line, so it
            // draws that line instead of a junction.
            if (esq && !topo) bordas.SuperiorEsquerda = H;
            if (dir && !topo) bordas.SuperiorDireita = H;
        }
    }

    /// <summary>
    /// <b>inside-horizontal-border</b>: só as linhas horizontais internas — as divisões
    /// entre as linhas da grade, sem as laterais nem o contorno.
    /// </summary>
    static void BordaInternaHorizontal(Grade.Grade grade)
    {
        foreach (var celula in grade.Celulas)
        {
            var bordas = celula.Bordas;
            // Every corner takes the horizontal stroke, so the inner lines run unbroken across
            // column boundaries.
            bordas.Definir(null, H, null, H, H, H, H, H);
            if (celula.Linha == 0)
            {
                bordas.Topo = null;
                bordas.SuperiorDireita = null;
                bordas.SuperiorEsquerda = null;
            }
            // Not an else: in a one-row grid the same cell loses both its top and its bottom,
            // leaving no border at all.
            if (celula.Linha == grade.Linhas.Count - 1)
            {
                bordas.Base = null;
                bordas.InferiorEsquerda = null;
                bordas.InferiorDireita = null;
            }
        }
    }

    /// <summary>
    /// <b>inside-vertical-border</b>: só as colunas verticais internas — as divisões entre
    /// as colunas da grade, sem as laterais nem o contorno.
    /// </summary>
    static void BordaInternaVertical(Grade.Grade grade)
    {
        foreach (var celula in grade.Celulas)
        {
            var bordas = celula.Bordas;
            // Corners take the vertical stroke, so the inner dividers run unbroken from top to
            // bottom.
            bordas.Definir(V, null, V, null, V, V, V, V);
            if (celula.Coluna == 0)
            {
                bordas.Esquerda = null;
                bordas.SuperiorEsquerda = null;
                bordas.InferiorEsquerda = null;
            }
            // Not an else: in a one-column grid the single column loses both sides, leaving no
            // border at all.
            if (celula.Coluna == grade.Colunas.Count - 1)
            {
                bordas.Direita = null;
                bordas.SuperiorDireita = null;
                bordas.InferiorDireita = null;
            }
        }
    }

    /// <summary>
    /// <b>outside-borders</b>: só as laterais e os traços externos superior e inferior —
    /// nenhuma divisão interna, mas o contorno todo fica fechado.
    /// </summary>
    static void BordasExternas(Grade.Grade grade)
    {
        // Corners set by the left and right passes are then overwritten on the top and bottom
        // rows, so the outer corners end up horizontal.
        BordaEsquerda(grade);
        BordaDireita(grade);
        BordaSuperior(grade);
        BordaInferior(grade);
    }

    /// <summary>
    /// <b>left-border</b>: traça o lado esquerdo do documento — as células da
    /// primeira coluna ganham borda esquerda e as junções esquerdas ganham a aresta
    /// vertical.
    /// </summary>
    static void BordaEsquerda(Grade.Grade grade)
    {
        foreach (var celula in grade.Celulas.Where(c => c.Coluna == 0))
        {
            celula.Bordas.Esquerda = V;
            celula.Bordas.SuperiorEsquerda = V;
            celula.Bordas.InferiorEsquerda = V;
        }
    }

    /// <summary>
    /// <b>right-border</b>: espelho do <c>left-border</c> — as células da última coluna
    /// ganham borda direita e as junções direitas ganham a aresta vertical.
    /// </summary>
    static void BordaDireita(Grade.Grade grade)
    {
        foreach (var celula in grade.Celulas.Where(c => c.Coluna == grade.Colunas.Count - 1))
        {
            celula.Bordas.Direita = V;
            celula.Bordas.SuperiorDireita = V;
            celula.Bordas.InferiorDireita = V;
        }
    }

    /// <summary>
    /// <b>top-border</b>: traça o topo do documento — as células da primeira linha
    /// ganham borda superior e as junções superiores ganham a aresta horizontal.
    /// </summary>
    static void BordaSuperior(Grade.Grade grade)
    {
        foreach (var celula in grade.Celulas.Where(c => c.Linha == 0))
        {
            celula.Bordas.Topo = H;
            celula.Bordas.SuperiorDireita = H;
            celula.Bordas.SuperiorEsquerda = H;
        }
    }
}
