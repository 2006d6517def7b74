/*
 * Holds the serial line parameters as an immutable record, checks them with Validar before any
 * port is opened, and formats them in compact form such as "COM3 9600 8N1" for logs.
 */
using System.IO.Ports;

namespace BalancaAutomatica.Balanca.Serial;

/// <summary>Parâmetros de comunicação do cartão de balança.</summary>
public sealed record ConfiguracaoSerial(
    string Porta,
    int BaudRate,
    Parity Paridade,
    int DataBits,
    StopBits StopBits)
{
    /// <summary>Configuração comum destas balanças: 9600 8N1.</summary>
    public static ConfiguracaoSerial Padrao(string porta) => new(porta, 9600, Parity.None, 8, StopBits.One);

    /// <summary>Valida os parâmetros antes de abrir a porta.</summary>
    public IReadOnlyList<string> Validar()
    {
        // Every problem is collected rather than stopping at the first, so all messages can be
        // shown together; an empty list means valid.
        var erros = new List<string>();
        if (string.IsNullOrWhiteSpace(Porta)) erros.Add("Informe a porta serial.");
        if (BaudRate <= 0) erros.Add("A velocidade (baud rate) deve ser maior que zero.");
        if (DataBits is < 5 or > 8) erros.Add("Data bits deve estar entre 5 e 8.");
        if (!Enum.IsDefined(Paridade)) erros.Add("Paridade inválida.");
        // StopBits.None is a defined enum value but is still rejected here.
        if (StopBits == StopBits.None || !Enum.IsDefined(StopBits)) erros.Add("Stop bits inválido.");
        return erros;
    }

    /// <inheritdoc />
    public override string ToString()
    {
        // Values outside the defined Parity members print as '?' instead of throwing.
        var paridade = Paridade switch
        {
            Parity.None => 'N',
            Parity.Odd => 'O',
            Parity.Even => 'E',
            Parity.Mark => 'M',
            Parity.Space => 'S',
            _ => '?'
        };

        var bits = StopBits switch
        {
            StopBits.One => "1",
            StopBits.OnePointFive => "1.5",
            StopBits.Two => "2",
            _ => "?"
        };

        // Padrao("COM3") formats as "COM3 9600 8N1"; OnePointFive gives "8N1.5".
        return $"{Porta} {BaudRate} {DataBits}{paridade}{bits}";
    }
}
