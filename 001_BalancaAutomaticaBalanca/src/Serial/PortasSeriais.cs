using System.IO.Ports;

namespace BalancaAutomatica.Balanca.Serial;

/// <summary>
/// Descobre as portas seriais disponíveis no Windows. Usa a mesma API do <see cref="PortaSerialSistema"/>
/// (<see cref="SerialPort.GetPortNames"/>), que lista também serial virtual de Bluetooth e USB, não só o
/// conector físico DB9.
/// </summary>
public static class PortasSeriais
{
    /// <summary>Portas ordenadas por número (COM3 antes de COM10), para um combo de seleção de porta.</summary>
    public static IReadOnlyList<string> Disponiveis()
    {
        try
        {
            return
            [
                .. SerialPort.GetPortNames()
                    .Select(p => p.Trim())
                    .Where(p => p.Length > 0)
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .OrderBy(p => p, ComparadorNatural.Instancia)
            ];
        }
        catch (Exception)
        {
            // Drivers ou permissões do Windows podem impedir a enumeração; a tela de configuração ainda pode
            // digitar uma porta manualmente.
            return [];
        }
    }
}
