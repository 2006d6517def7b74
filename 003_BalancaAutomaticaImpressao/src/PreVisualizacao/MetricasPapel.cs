namespace BalancaAutomatica.Impressao.PreVisualizacao;

using BalancaAutomatica.Impressao.Documento;
using BalancaAutomatica.Impressao.EscPos;

/// <summary>
/// Geometria do papel simulado, em pontos (1/203"): margem lateral, avanço de linha
/// e tamanho dos caracteres conforme a quantidade de colunas.
/// </summary>
public sealed class MetricasPapel
{
    /// <summary>Resolução dos renderizadores, em pontos por polegada.</summary>
    public const double PontosPorPolegada = 203.0;

    /// <summary>Margem lateral (32 pontos = 4mm a 203 dpi), em pontos.</summary>
    public const int MargemLateral = 32;

    /// <summary>Avanço de linha padrão, em pontos.</summary>
    public const int AvancoLinhaPadrao = 30;

    /// <summary>
    /// Extra space added below the character height, so a line is never shorter than its glyphs
    /// plus this gap.
    /// </summary>
    private const int EspacoEntreLinhas = 6;

    public MetricasPapel(int colunasFonteNormal)
    {
        // Zero columns would divide by zero when working out character width.
        ArgumentOutOfRangeException.ThrowIfLessThan(colunasFonteNormal, 1);

        this.ColunasFonteNormal = colunasFonteNormal;
        this.LarguraImprimivel = CodificadorEscPos.LarguraImprimivel(colunasFonteNormal);
    }

    public int ColunasFonteNormal { get; }

    /// <summary>Largura entre as margens, em pontos (um caractere normal por coluna).</summary>
    public int LarguraImprimivel { get; }

    /// <summary>Largura total do papel, incluindo as duas margens laterais.</summary>
    public int LarguraPapel => this.LarguraImprimivel + (2 * MargemLateral);

    /// <summary>
    /// At least one column, so the division in LarguraCaractere never divides by zero even for
    /// large font sizes.
    /// </summary>
    public int Colunas(TamanhoFonte tamanho) => Math.Max(1, DocumentoImpressao.Colunas(tamanho, this.ColunasFonteNormal));

    /// <summary>
    /// Example: a printable width of 576 over 48 columns gives 12 points per character; with 24
    /// columns it gives 24.
    /// </summary>
    public double LarguraCaractere(TamanhoFonte tamanho) => this.LarguraImprimivel / (double)this.Colunas(tamanho);

    /// <summary>
    /// Characters are twice as tall as they are wide, so a 12-point-wide character is 24 points
    /// tall.
    /// </summary>
    public double AlturaCaractere(TamanhoFonte tamanho) => this.LarguraCaractere(tamanho) * 2;

    /// <summary>
    /// With 12-point characters, 24 + 6 = 30 equals the default advance; narrower fonts still
    /// advance 30.
    /// </summary>
    public double AlturaLinha(TamanhoFonte tamanho) => Math.Max(AvancoLinhaPadrao, this.AlturaCaractere(tamanho) + EspacoEntreLinhas);

    /// <summary>
    /// Content wider than the printable area is pinned to the left margin instead of going
    /// negative; centring rounds down.
    /// </summary>
    public double Deslocamento(Alinhamento alinhamento, double largura) => alinhamento switch
    {
        Alinhamento.Centro => Math.Max(0, Math.Floor((this.LarguraImprimivel - largura) / 2)),
        Alinhamento.Direita => Math.Max(0, this.LarguraImprimivel - largura),
        _ => 0,
    };
}
