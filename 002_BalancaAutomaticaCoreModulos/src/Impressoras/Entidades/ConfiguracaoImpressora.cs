/*
 * Printer settings whose defaults are set on construction: 80 mm paper width, a default code page
 * and paper cutting turned on.
 */
namespace BalancaAutomatica.Core.Modulos.Impressoras.Entidades;

public sealed class ConfiguracaoImpressora
{
    /// <summary>
    /// Normal-font columns per line for 80 mm and 58 mm paper.
    /// </summary>
    public const int ColunasPapel80mm = 48;
    public const int ColunasPapel58mm = 32;

    public Guid Id { get; set; } = Guid.CreateVersion7();

    public string? NomeImpressora { get; set; }

    public int ColunasFonteNormal { get; set; } = ColunasPapel80mm;

    public int PaginaCodigo { get; set; } = 860;

    public bool CortarPapelAoFinal { get; set; } = true;

    public bool UsarImpressoraVirtual { get; set; }
}
