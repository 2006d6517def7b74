/*
 * Walks the children of a parsed HTML body and appends one print block per recognized element to
 * Blocos, in document order. Elements it does not recognize are descended into, so wrapper tags
 * add nothing of their own. Paragraphs and tables both become a Grade, which EmitirGrade adjusts
 * with any border-style attributes and then renders at the column width of the element's font
 * size. The constructor values (normal column count, logo bytes, default barcode type) are
 * read-only and shared by every block.
 */
using System.Text;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using BalancaAutomatica.Impressao.Documento;
using BalancaAutomatica.Impressao.Layout.Grade;

namespace BalancaAutomatica.Impressao.Layout;

/// <summary>Percorre o DOM e emite os blocos do documento.</summary>
internal sealed class MontadorLayout(int colunasNormal, byte[]? logo, TipoCodigoBarras tipoCodigoBarras)
{
    readonly int _colunasNormal = colunasNormal;
    readonly byte[]? _logo = logo;
    readonly TipoCodigoBarras _tipoCodigoBarras = tipoCodigoBarras;

    /// <summary>
    /// Output list, filled as ProcessarFilhos runs; read it only after the walk has finished.
    /// </summary>
    public List<BlocoImpressao> Blocos { get; } = [];

    /// <summary>Percorre os filhos de um nó envolvente, ignorando o texto solto.</summary>
    public void ProcessarFilhos(IElement elemento)
    {
        foreach (var filho in elemento.Children)
        {
            // Children yields only elements, so loose text outside a block is dropped, while
            // blocks nested at any depth inside div, span or similar are still found.
            if (!ProcessarBloco(filho)) ProcessarFilhos(filho);
        }
    }

    bool ProcessarBloco(IElement elemento)
    {
        switch (elemento.LocalName)
        {
            case "p":
                Paragrafo(elemento);
                return true;
            case "table":
                Tabela(elemento);
                return true;
            case "br":
                // A top-level br becomes an empty line whose height follows the element's font
                // size, or Normal when none is given.
                Blocos.Add(new BlocoLinhaEmBranco(Atributos.LerTamanhoFonte(elemento, TamanhoFonte.Normal)));
                return true;
            case "hr":
                Separador(elemento);
                return true;
            case "logo":
                Logo(elemento);
                return true;
            case "bar-code":
                CodigoBarras(elemento);
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// The usable width shrinks or grows with the font size, so every block computes it from its
    /// own style.
    /// </summary>
    int Colunas(TamanhoFonte tamanho) => DocumentoImpressao.Colunas(tamanho, _colunasNormal);

    /// <summary>
    /// Emite uma grade 1×1 por bloco de texto contínuo dentro do parágrafo.
    /// Blocos aninhados no parágrafo (`p/table/hr/logo/bar-code`) encerram o texto
    /// corrente, que vira um bloco separado, e são processados em seguida.
    /// </summary>
    void Paragrafo(IElement paragrafo)
    {
        var texto = new StringBuilder();
        var linhas = new List<string>();
        var emitiu = false;

        // Adds any pending text as a last line, then emits one grid whose lines are joined with
        // the forced break. When nothing was gathered, it emits only if mesmoVazio is true. For
        // example, "<p>a<br>b</p>" gives linhas ["a"], then "b" is added here and a single block
        // "a⏎b" is emitted.
        void Descarregar(bool mesmoVazio)
        {
            var valor = QuebraTexto.Normalizar(texto.ToString());
            texto.Clear();
            if (valor.Length > 0) linhas.Add(valor);
            if (linhas.Count == 0 && !mesmoVazio) return;
            EmitirParagrafo(paragrafo, string.Join(QuebraTexto.QuebraForcada, linhas));
            linhas.Clear();
            emitiu = true;
        }

        // Percorre o parágrafo acumulando texto; br vira quebra de linha dentro do mesmo bloco.
        void Percorrer(INode no)
        {
            foreach (var filho in no.ChildNodes)
            {
                switch (filho)
                {
                    case IText trecho:
                        texto.Append(trecho.Data);
                        break;
                    case IElement { LocalName: "br" }:
                        // The line is added even when empty, so "a<br><br>b" keeps a blank line
                        // between a and b inside the same block.
                        linhas.Add(QuebraTexto.Normalizar(texto.ToString()));
                        texto.Clear();
                        break;
                    case IElement { LocalName: "p" or "table" or "hr" or "logo" or "bar-code" } bloco:
                        // Text gathered before the nested block is emitted first and is never
                        // forced, so output order matches document order.
                        Descarregar(false);
                        ProcessarBloco(bloco);
                        // Marks that something was output, so the final flush does not add a stray
                        // empty paragraph.
                        emitiu = true;
                        break;
                    case IElement envolvente:
                        Percorrer(envolvente); // span etc.: herda o estilo do elemento envolvente
                        break;
                }
            }
        }

        Percorrer(paragrafo);
        // Forced only when nothing else was emitted: "<p></p>" yields one empty paragraph, while
        // "<p><hr></p>" yields only the separator.
        Descarregar(!emitiu);
    }

    void EmitirParagrafo(IElement paragrafo, string valor)
    {
        var grade = new Grade.Grade();
        grade.Linhas.Add(Atributos.Altura(paragrafo, new DefinicaoLinha(TipoAltura.Automatica, 1)));
        grade.Colunas.Add(Atributos.Largura(paragrafo, new DefinicaoColuna(TipoLargura.Proporcional, 1)));
        // The paragraph's own attributes may override these defaults (no borders, left, top, row
        // 0, column 0).
        var celula = Atributos.Celula(paragrafo, Grade.Bordas.Nenhuma(), Alinhamento.Esquerda, AlinhamentoVertical.Topo,
            null, 0, 0);
        celula.Valor = valor;
        grade.Celulas.Add(celula);
        EmitirGrade(paragrafo, grade, celula.AlinhamentoHorizontal);
    }

    void Tabela(IElement elemento)
    {
        if (elemento is not IHtmlTableElement tabela) return;
        var linhas = tabela.Rows.ToList();
        if (linhas.Count == 0) return;

        var grade = new Grade.Grade();
        // The table-level height is the default that each row's own height attribute may override.
        var alturaLinha = Atributos.Altura(tabela, new DefinicaoLinha(TipoAltura.Automatica, 1));
        foreach (var linha in linhas) grade.Linhas.Add(Atributos.Altura(linha, alturaLinha));
        var larguraColuna = Atributos.Largura(tabela, new DefinicaoColuna(TipoLargura.Proporcional, 1));
        // Column count comes from the first row only. Later rows with extra cells are cut off by
        // the loop bound below, and shorter rows simply add fewer cells.
        foreach (var celula in linhas[0].Cells) grade.Colunas.Add(Atributos.Largura(celula, larguraColuna));
        // An empty table, or one whose first row has no cells, emits nothing.
        if (grade.Colunas.Count == 0) return;

        var estiloTabela = Atributos.Celula(tabela, Grade.Bordas.Todas(), Alinhamento.Esquerda, AlinhamentoVertical.Topo,
            null, 0, 0); // padrão: divisões finas por toda a grade
        for (var r = 0; r < linhas.Count; r++)
        {
            // Styles cascade table → row → cell: each level's resolved borders, alignments and
            // padding become the defaults of the next.
            var estiloLinha = Atributos.Celula(linhas[r], estiloTabela.Bordas, estiloTabela.AlinhamentoHorizontal,
                estiloTabela.AlinhamentoVertical, estiloTabela.Preenchimento, r, 0);
            var celulas = linhas[r].Cells;
            for (var c = 0; c < celulas.Length && c < grade.Colunas.Count; c++)
            {
                var estiloCelula = Atributos.Celula(celulas[c], estiloLinha.Bordas, estiloLinha.AlinhamentoHorizontal,
                    estiloLinha.AlinhamentoVertical, estiloLinha.Preenchimento, r, c);
                // Dentro da célula o documento HTML é lido como se fosse texto
                estiloCelula.Valor = QuebraTexto.Normalizar(ExtrairTexto(celulas[c]));
                grade.Celulas.Add(estiloCelula);
            }
        }
        EmitirGrade(tabela, grade, estiloTabela.AlinhamentoHorizontal);
    }

    void EmitirGrade(IElement elemento, Grade.Grade grade, Alinhamento alinhamento)
    {
        // Each attribute name is tried as a border style and unknown names are ignored. Matches
        // are applied in attribute order, each on top of the result of the previous one.
        foreach (IAttr atributo in elemento.Attributes) EstilosBorda.Aplicar(grade, atributo.Name);
        var estilo = Atributos.Estilo(elemento, alinhamento);
        var linhas = grade.Renderizar(Colunas(estilo.Tamanho));
        // A grid that renders to no lines produces no block.
        if (linhas.Count > 0) Blocos.Add(new BlocoTexto(linhas, estilo));
    }

    void Separador(IElement hr)
    {
        var estilo = Atributos.Estilo(hr, Alinhamento.Esquerda);
        // Uses the pad-value attribute when present and falls back to '-'.
        var caractere = Atributos.Caractere(hr, "pad-value", '-') ?? '-';
        Blocos.Add(new BlocoSeparador(caractere, Colunas(estilo.Tamanho), estilo));
    }

    void Logo(IElement elemento)
    {
        // With no logo bytes, the logo element produces no block.
        if (_logo is not { Length: > 0 }) return; // sem logotipo cadastrado: omite silenciosamente
        Blocos.Add(new BlocoLogo(_logo, Atributos.LerAlinhamentoHorizontal(elemento, Alinhamento.Centro),
            Atributos.InteiroPositivo(elemento, "width"), Atributos.InteiroPositivo(elemento, "height")));
    }

    void CodigoBarras(IElement elemento)
    {
        // All whitespace is removed, so "789 123" becomes "789123"; a value that ends up empty
        // emits nothing.
        var conteudo = MotorLayout.Espacos().Replace(ExtrairTexto(elemento), string.Empty);
        if (conteudo.Length == 0) return;

        // "type" takes precedence over "tipo"; removing hyphens and lowercasing maps "EAN-13" to
        // "ean13" and "Code-128" to "code128".
        var nomeTipo = (elemento.GetAttribute("type") ?? elemento.GetAttribute("tipo"))?
            .Replace("-", string.Empty).Trim().ToLowerInvariant();
        var tipo = nomeTipo switch
        {
            "ean13" => TipoCodigoBarras.Ean13,
            "code128" => TipoCodigoBarras.Code128,
            _ => _tipoCodigoBarras // vazio ou tipo desconhecido: o padrão configurado
        };
        var altura = Atributos.InteiroPositivo(elemento, "height");
        var largura = Atributos.InteiroPositivo(elemento, "width");
        Blocos.Add(new BlocoCodigoBarras(tipo, conteudo, Atributos.LerAlinhamentoHorizontal(elemento, Alinhamento.Centro),
            altura is { } a ? Math.Clamp(a, 1, 255) : null, largura is { } w ? Math.Clamp(w, 1, 6) : null));
    }

    /// <summary>Texto bruto de um nó e de seus descendentes; <c>br</c> vira espaço.</summary>
    static string ExtrairTexto(INode no)
    {
        // Collects text node data depth-first; br adds a single space, and nodes that are neither
        // text nor element add nothing.
        var texto = new StringBuilder();
        void Percorrer(INode atual)
        {
            foreach (var filho in atual.ChildNodes)
            {
                switch (filho)
                {
                    case IText trecho:
                        texto.Append(trecho.Data);
                        break;
                    case IElement { LocalName: "br" }:
                        texto.Append(' ');
                        break;
                    case IElement:
                        Percorrer(filho);
                        break;
                }
            }
        }
        Percorrer(no);
        return texto.ToString();
    }
}
