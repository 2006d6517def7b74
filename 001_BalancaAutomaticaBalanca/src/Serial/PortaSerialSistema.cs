/*
 * Adapts System.IO.Ports.SerialPort to IPortaSerial: the constructor turns a ConfiguracaoSerial
 * into port settings, and every member forwards straight to that port.
 */
using System.IO.Ports;

namespace BalancaAutomatica.Balanca.Serial;

internal sealed class PortaSerialSistema : IPortaSerial
{
    /// <summary>
    /// One 500 ms limit is used for both reads and writes, cast to whole milliseconds.
    /// </summary>
    private static readonly TimeSpan TimeoutOperacao = TimeSpan.FromMilliseconds(500);

    private readonly SerialPort _porta;

    public PortaSerialSistema(ConfiguracaoSerial configuracao)
    {
        // The port name is trimmed and upper-cased, so " com3" opens as "COM3".
        _porta = new SerialPort
        {
            PortName = configuracao.Porta.Trim().ToUpperInvariant(),
            BaudRate = configuracao.BaudRate,
            Parity = configuracao.Paridade,
            DataBits = configuracao.DataBits,
            StopBits = configuracao.StopBits,
            ReadTimeout = (int)TimeoutOperacao.TotalMilliseconds,
            WriteTimeout = (int)TimeoutOperacao.TotalMilliseconds
        };
    }

    public bool EstaAberta => _porta.IsOpen;

    public int BytesDisponiveis => _porta.BytesToRead;

    public void Abrir() => _porta.Open();

    /// <summary>
    /// When no byte arrives within ReadTimeout, SerialPort.Read throws TimeoutException.
    /// </summary>
    public int Ler(byte[] buffer, int offset, int quantidade) => _porta.Read(buffer, offset, quantidade);

    public void Escrever(ReadOnlySpan<byte> dados) => _porta.BaseStream.Write(dados);

    public void DescartarEntrada() => _porta.DiscardInBuffer();

    public void Dispose() => _porta.Dispose();
}
