/*
 * Reads printing-layout settings from the attributes of AngleSharp DOM elements and turns them
 * into characters, sizes, alignments, text styles and grid cell definitions. Each reader takes a
 * default that it returns when the attribute is missing or not understood, so callers can pass
 * values inherited from enclosing elements. Celula uses the character and alignment readers to
 * build one grid cell, layering border attributes from general to specific over the inherited
 * borders.
 */
using AngleSharp.Dom;
using BalancaAutomatica.Impressao.Documento;
using BalancaAutomatica.Impressao.Layout.Grade;

namespace BalancaAutomatica.Impressao.Layout;

internal static class Atributos
{
    public static bool Possui(IElement elemento, string nome) => elemento.HasAttribute(nome);

    /// <summary>
    /// Takes only the first character of the value; a missing or empty attribute, or a first
    /// character that QuebraTexto.Imprimivel maps to null, gives the default, and a non-breaking
    /// space becomes a plain space.
    /// </summary>
    public static char? Caractere(IElement elemento, string nome, char? padrao)
    {
        string? valor = elemento.GetAttribute(nome);
        if (string.IsNullOrEmpty(valor)) return padrao;
        char? caractere = QuebraTexto.Imprimivel(valor[0]);
        return caractere switch
        {
            null => padrao,
            QuebraTexto.EspacoInquebravel => ' ',
            _ => caractere
        };
    }

    /// <summary>
    /// Trims before parsing, so " 4 " gives 4, while "0", "-3", "abc" or a missing attribute give
    /// null.
    /// </summary>
    public static int? InteiroPositivo(IElement elemento, string nome) =>
        int.TryParse(elemento.GetAttribute(nome)?.Trim(), out int valor) && valor > 0
        ? valor
        : null;

    public static TamanhoFonte LerTamanhoFonte(
        IElement elemento,
        TamanhoFonte padrao = TamanhoFonte.Normal) =>
        elemento.GetAttribute("font-size")?.Trim().ToLowerInvariant() switch
        {
            "small" => TamanhoFonte.Pequena,
            "normal" => TamanhoFonte.Normal,
            "large" => TamanhoFonte.Grande,
            _ => padrao
        };

    /// <summary>
    /// Flags count by presence alone, so bold="false" still sets bold.
    /// </summary>
    public static EstiloTexto Estilo(IElement elemento, Alinhamento alinhamento) =>
        new(
            Negrito: Possui(elemento, "bold"),
            Italico: Possui(elemento, "italic"),
            Sublinhado: Possui(elemento, "underline"),
            Tamanho: LerTamanhoFonte(elemento),
            Alinhamento: alinhamento);

    /// <summary>
    /// Flag attributes win over align and are checked in this order, so an element with both
    /// text-left and text-center is left-aligned; align is trimmed and compared case-insensitively.
    /// </summary>
    public static Alinhamento LerAlinhamentoHorizontal(IElement elemento, Alinhamento padrao)
    {
        if (Possui(elemento, "text-justified")) return Alinhamento.Justificado;
        if (Possui(elemento, "text-left")) return Alinhamento.Esquerda;
        if (Possui(elemento, "text-center")) return Alinhamento.Centro;
        if (Possui(elemento, "text-right")) return Alinhamento.Direita;

        return elemento.GetAttribute("align")?.Trim().ToLowerInvariant() switch
        {
            "left" => Alinhamento.Esquerda,
            "center" => Alinhamento.Centro,
            "right" => Alinhamento.Direita,
            "justify" or "justified" => Alinhamento.Justificado,
            _ => padrao
        };
    }

    public static AlinhamentoVertical LerAlinhamentoVertical(
        IElement elemento,
        AlinhamentoVertical padrao)
    {
        if (Possui(elemento, "text-top")) return AlinhamentoVertical.Topo;
        if (Possui(elemento, "text-middle")) return AlinhamentoVertical.Meio;
        if (Possui(elemento, "text-bottom")) return AlinhamentoVertical.Base;

        return elemento.GetAttribute("valign")?.Trim().ToLowerInvariant() switch
        {
            "top" => AlinhamentoVertical.Topo,
            "middle" => AlinhamentoVertical.Meio,
            "bottom" => AlinhamentoVertical.Base,
            _ => padrao
        };
    }

    /// <summary>
    /// "auto" gives automatic with factor 1 and "12" gives fixed 12. A value with '*' is
    /// proportional, using its digits as the factor, so "3*" gives 3 and "*" gives 1. Digits too
    /// large for int fail to parse and fall back to the default.
    /// </summary>
    public static DefinicaoColuna Largura(IElement elemento, DefinicaoColuna padrao)
    {
        string? valor = elemento.GetAttribute("width")?.Trim();
        if (string.IsNullOrEmpty(valor)) return padrao;

        if (valor.Equals("auto", StringComparison.OrdinalIgnoreCase))
            return new DefinicaoColuna(TipoLargura.Automatica, 1);

        if (valor.All(char.IsAsciiDigit) && int.TryParse(valor, out int fixa))
            return new DefinicaoColuna(TipoLargura.Fixa, fixa);

        if (valor.Contains('*'))
        {
            string numero = new(valor.Where(char.IsAsciiDigit).ToArray());
            return new DefinicaoColuna(
                TipoLargura.Proporcional,
                int.TryParse(numero, out int fator) ? fator : 1);
        }

        return padrao;
    }

    /// <summary>
    /// Same parsing as Largura without the proportional form; "2*" or "-1" return the default.
    /// </summary>
    public static DefinicaoLinha Altura(IElement elemento, DefinicaoLinha padrao)
    {
        string? valor = elemento.GetAttribute("height")?.Trim();
        if (string.IsNullOrEmpty(valor)) return padrao;

        if (valor.Equals("auto", StringComparison.OrdinalIgnoreCase))
            return new DefinicaoLinha(TipoAltura.Automatica, 1);

        return valor.All(char.IsAsciiDigit) && int.TryParse(valor, out int fixa)
            ? new DefinicaoLinha(TipoAltura.Fixa, fixa)
            : padrao;
    }

    public static CelulaGrade Celula(
        IElement elemento,
        Bordas bordasHerdadas,
        Alinhamento alinhamento,
        AlinhamentoVertical alinhamentoVertical,
        char? preenchimento,
        int linha,
        int coluna)
    {
        // Edits the result of Copiar rather than bordasHerdadas itself.
        Bordas bordas = bordasHerdadas.Copiar();

        // Applied from general to specific: border sets all eight characters, edge then the four
        // sides, corner the four corners, and the single-side attributes last. For example,
        // border="#" with border-top="-" gives '-' on top and '#' everywhere else.
        if (Caractere(elemento, "border", null) is char borda)
            bordas.Definir(borda, borda, borda, borda, borda, borda, borda, borda);

        if (Caractere(elemento, "edge", null) is char aresta)
            bordas.Esquerda = bordas.Topo = bordas.Direita = bordas.Base = aresta;

        if (Caractere(elemento, "corner", null) is char canto)
            bordas.SuperiorEsquerda = bordas.SuperiorDireita =
                bordas.InferiorDireita = bordas.InferiorEsquerda = canto;

        bordas.Esquerda = Caractere(elemento, "border-left", bordas.Esquerda);
        bordas.Topo = Caractere(elemento, "border-top", bordas.Topo);
        bordas.Direita = Caractere(elemento, "border-right", bordas.Direita);
        bordas.Base = Caractere(elemento, "border-bottom", bordas.Base);
        bordas.SuperiorEsquerda = Caractere(elemento, "border-top-left", bordas.SuperiorEsquerda);
        bordas.SuperiorDireita = Caractere(elemento, "border-top-right", bordas.SuperiorDireita);
        bordas.InferiorDireita = Caractere(elemento, "border-bottom-right", bordas.InferiorDireita);
        bordas.InferiorEsquerda = Caractere(elemento, "border-bottom-left", bordas.InferiorEsquerda);

        // Alignments and the padding character fall back to the values passed in when the element
        // sets none.
        return new CelulaGrade
        {
            Linha = linha,
            Coluna = coluna,
            Bordas = bordas,
            AlinhamentoHorizontal = LerAlinhamentoHorizontal(elemento, alinhamento),
            AlinhamentoVertical = LerAlinhamentoVertical(elemento, alinhamentoVertical),
            Preenchimento = Caractere(elemento, "pad-value", preenchimento)
        };
    }
}
