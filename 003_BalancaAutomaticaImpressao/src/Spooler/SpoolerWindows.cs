/*
 * Sends raw ESC/POS bytes to an installed printer through the Windows spooler (winspool.drv) and
 * lists local and connected printers. Enviar opens the printer, starts a RAW document and a page,
 * writes until every byte is accepted, and then ends the page, the document and the handle in
 * nested finally blocks. ListarImpressoras uses the two-call EnumPrintersW pattern, first asking
 * for the buffer size and then reading PRINTER_INFO_4 entries. Each failure is turned into an
 * ExcecaoImpressao by Falha, which carries the system error code and its message.
 */
using System.Runtime.InteropServices;
using BalancaAutomatica.Impressao.Excecoes;

namespace BalancaAutomatica.Impressao.Spooler;

/// <summary>
/// Envia bytes crus (ESC/POS) a uma impressora instalada pelo spooler do Windows (winspool.drv)
/// e lista as impressoras locais e conectadas.
/// </summary>
public sealed class SpoolerWindows : ISpoolerImpressao
{
    /// <summary>
    /// These flags are OR-ed into the filter of ListarImpressoras, so both local and connected
    /// printers are returned.
    /// </summary>
    private const uint ImpressorasLocais = 0x2;
    private const uint ImpressorasConectadas = 0x4;
    /// <summary>
    /// ERROR_INSUFFICIENT_BUFFER: the expected outcome of the size-only call to EnumPrintersW.
    /// </summary>
    private const int ErroBufferInsuficiente = 122;

    public void Enviar(string nomeImpressora, string nomeDocumento, ReadOnlySpan<byte> dados)
    {
        // Throws before anything is allocated, so this failure path needs no cleanup.
        if (!OpenPrinterW(nomeImpressora, out var impressora, 0))
        {
            throw Falha(nomeImpressora, "abrir");
        }

        // Unmanaged UTF-16 copies for DOC_INFO_1; the outer finally frees them. The "RAW" datatype
        // makes the spooler pass the bytes on unchanged.
        var documento = Marshal.StringToHGlobalUni(nomeDocumento);
        var tipoDados = Marshal.StringToHGlobalUni("RAW");
        try
        {
            var info = new DocInfo1 { NomeDocumento = documento, ArquivoSaida = 0, TipoDados = tipoDados };
            // Level 1 means DocInfo1. The call returns a job id, and 0 means failure.
            if (StartDocPrinterW(impressora, 1, ref info) == 0)
            {
                throw Falha(nomeImpressora, "iniciar o documento");
            }

            try
            {
                if (!StartPagePrinter(impressora))
                {
                    throw Falha(nomeImpressora, "iniciar a página");
                }

                // Um WritePrinter pode aceitar menos bytes do que recebeu: envia o resto em seguida.
                var enviados = 0;
                while (enviados < dados.Length)
                {
                    // Passing dados[enviados] by reference gives the API a pointer to the first
                    // unsent byte. Treating a zero write as a failure keeps the loop from spinning
                    // forever.
                    if (!WritePrinter(impressora, in dados[enviados], dados.Length - enviados, out var escritos) || escritos <= 0)
                    {
                        throw Falha(nomeImpressora, "enviar os dados");
                    }

                    enviados += escritos;
                }

                EndPagePrinter(impressora);
            }
            finally
            {
                // Runs only after StartDocPrinterW has succeeded, and it closes the job even when
                // a write throws.
                EndDocPrinter(impressora);
            }
        }
        finally
        {
            ClosePrinter(impressora);
            Marshal.FreeHGlobal(documento);
            Marshal.FreeHGlobal(tipoDados);
        }
    }

    public IReadOnlyList<string> ListarImpressoras()
    {
        const uint Filtro = ImpressorasLocais | ImpressorasConectadas;
        // A primeira chamada, sem buffer, só informa o tamanho necessário.
        if (EnumPrintersW(Filtro, null, 4, 0, 0, out var necessario, out _) || necessario == 0)
        {
            return [];
        }

        // Any error other than a too-small buffer is a real failure.
        if (Marshal.GetLastPInvokeError() != ErroBufferInsuficiente)
        {
            throw Falha("(todas)", "listar as impressoras");
        }

        var buffer = Marshal.AllocHGlobal((int)necessario);
        try
        {
            if (!EnumPrintersW(Filtro, null, 4, buffer, necessario, out _, out var quantidade))
            {
                throw Falha("(todas)", "listar as impressoras");
            }

            var nomes = new List<string>((int)quantidade);
            for (var i = 0; i < quantidade; i++)
            {
                // The entries sit back to back at the start of the buffer, and their name pointers
                // point into that same buffer. So each name is copied to a managed string before
                // the buffer is freed.
                var info = Marshal.PtrToStructure<PrinterInfo4>(buffer + (i * Marshal.SizeOf<PrinterInfo4>()));
                nomes.Add(Marshal.PtrToStringUni(info.NomeImpressora) ?? "");
            }

            return nomes;
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
    }

    private static ExcecaoImpressao Falha(string nomeImpressora, string etapa)
    {
        // Must run right after the failed call; any P/Invoke in between could overwrite the last
        // error.
        var codigo = Marshal.GetLastPInvokeError();
        return new ExcecaoImpressao(
            $"Não foi possível {etapa} na impressora \"{nomeImpressora}\" (erro do sistema {codigo}: {Marshal.GetPInvokeErrorMessage(codigo)}).");
    }

    [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
    private static extern bool OpenPrinterW(string nome, out nint impressora, nint padroes);

    [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true)]
    private static extern int StartDocPrinterW(nint impressora, int nivel, ref DocInfo1 documento);

    [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true)]
    private static extern bool StartPagePrinter(nint impressora);

    /// <summary>
    /// The in byte parameter is marshalled as a pointer to the span's data.
    /// </summary>
    [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true)]
    private static extern bool WritePrinter(nint impressora, in byte dados, int tamanho, out int escritos);

    [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true)]
    private static extern bool EndPagePrinter(nint impressora);

    [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true)]
    private static extern bool EndDocPrinter(nint impressora);

    [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true)]
    private static extern bool ClosePrinter(nint impressora);

    [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
    private static extern bool EnumPrintersW(
        uint filtro, string? nome, uint nivel, nint buffer, uint tamanho, out uint necessario, out uint quantidade);
}
