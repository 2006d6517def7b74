namespace BalancaAutomatica.Impressao.Configuracao;

public sealed class OpcoesImpressao
{
    /// <summary>
    /// Pasta dedicada para os arquivos gravados pela impressora virtual.
    /// O default é uma subpasta isolada (%TEMP%\BalancaAutomatica\ImpressoraVirtual).
    /// </summary>
    public string  DiretorioImpressoraVirtual { get; set; } =
        Path.Combine(Path.GetTempPath(), "BalancaAutomatica", "ImpressoraVirtual");

    /// <summary>
    /// The two recording flags are independent. By default documents are written and raw bytes are
    /// not.
    /// </summary>
    public bool    GravarBytesImpressoraVirtual { get; set; } = false;
    public bool    GravarDocumentosImpressoraVirtual { get; set; } = true;
    public bool    DitheringLogo               { get; set; } = false;
    public int     LinhasAvancoAntesDoCorte    { get; set; } = 3;
    public int     AlturaCodigoBarras          { get; set; } = 80;
    /// <summary>
    /// Name each job carries in the system spooler queue.
    /// </summary>
    public string  NomeDocumentoSpooler        { get; set; } = "Balança Automática";
}
