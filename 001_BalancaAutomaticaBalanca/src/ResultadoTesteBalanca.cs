/*
 * Carries the outcome of a communication test and renders its raw bytes as ASCII text, escaped
 * text or hex; the test counts as successful only when a reading was parsed.
 */
using System.Text;

namespace BalancaAutomatica.Balanca;

/// <summary>Diagnóstico de comunicação para o botão "Testar comunicação".</summary>
public sealed record ResultadoTesteBalanca(
    LeituraBalanca? Leitura,
    byte[] BytesBrutos,
    string? Erro,
    TimeSpan Duracao)
{
    public bool Sucesso => Leitura is not null;

    public string TextoBruto => Encoding.ASCII.GetString(BytesBrutos);

    /// <summary>Bytes que não podem aparecer como texto são mostrados em hexadecimal.</summary>
    public string TextoLegivel => TornarLegivel(BytesBrutos);

    public string BytesHex => string.Join(' ', BytesBrutos.Select(b => b.ToString("X2", System.Globalization.CultureInfo.InvariantCulture)));

    /// <summary>
    /// Named control codes are matched before the range arm, so bytes 02 31 0D show as
    /// "&lt;STX&gt;1&lt;CR&gt;", while other bytes below 0x20 or from 0x7F up appear in hex, such
    /// as "&lt;80&gt;".
    /// </summary>
    internal static string TornarLegivel(ReadOnlySpan<byte> bytes)
    {
        var sb = new StringBuilder();
        foreach (var b in bytes)
        {
            sb.Append(b switch
            {
                0x02 => "<STX>",
                0x03 => "<ETX>",
                0x05 => "<ENQ>",
                0x06 => "<ACK>",
                0x0A => "<LF>",
                0x0D => "<CR>",
                0x15 => "<NAK>",
                0x1B => "<ESC>",
                < 0x20 or >= 0x7F => $"<{b:X2}>",
                _ => ((char)b).ToString(),
            });
        }
        return sb.ToString();
    }
}
