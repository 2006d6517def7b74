/*
 * Abstraction for sending a byte payload to a named printer under a document name and listing
 * printers, plus native pointer structs.
 */
using System.Collections.Concurrent;

namespace BalancaAutomatica.Impressao.Spooler;

public interface ISpoolerImpressao
{
    void Enviar(string nomeImpressora, string nomeDocumento, ReadOnlySpan<byte> dados);
    IReadOnlyList<string> ListarImpressoras();
}

/// <summary>
/// Field order matches Win32 DOC_INFO_1, and reordering it breaks native interop.
/// </summary>
internal struct DocInfo1
{
    public nint NomeDocumento;
    public nint ArquivoSaida;
    public nint TipoDados;
}

internal struct PrinterInfo4
{
    public nint NomeImpressora;
    public nint NomeServidor;
    public uint Atributos;
}
