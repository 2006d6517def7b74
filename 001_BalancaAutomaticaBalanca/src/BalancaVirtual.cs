/*
 * Stands in for a physical scale in two modes. Given weights, it answers each read from an
 * in-memory ring of stable readings, with a lock so each call takes exactly one weight. Built
 * through SimularToledoPrix3, it forwards reads, tests and disposal to a serial reader fed by a
 * plate simulator that follows a timed script, so real protocol parsing runs.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using BalancaAutomatica.Balanca.Protocolos;
using BalancaAutomatica.Balanca.Serial;
using BalancaAutomatica.Balanca.Simulacao;

namespace BalancaAutomatica.Balanca;

/// <summary>
/// Balança fictícia para testes sem o equipamento.
/// Por padrão ela percorre <see cref="SequenciaPadrao"/>; os pesos podem ser informados via código.
/// </summary>
public sealed class BalancaVirtual : IBalanca, IAsyncDisposable
{
    /// <summary>
    /// 55 values: a rise to 0.45 then nine 0.4 readings, 24 zeros, a rise to 0.76 then nine 0.7
    /// readings, and one final zero.
    /// </summary>
    public static IReadOnlyList<decimal> SequenciaPadrao { get; } =
    [
     0.4m, 0.41m, 0.42m, 0.43m, 0.44m, 0.45m,
     0.4m, 0.4m, 0.4m, 0.4m, 0.4m, 0.4m, 0.4m, 0.4m, 0.4m,
              0m, 0m, 0m, 0m, 0m, 0m, 0m,
              0m, 0m, 0m, 0m, 0m, 0m, 0m,
              0m, 0m, 0m, 0m, 0m, 0m, 0m,
              0m, 0m, 0m,
     0.71m, 0.72m, 0.73m, 0.74m, 0.75m, 0.76m,
     0.7m, 0.7m, 0.7m, 0.7m, 0.7m, 0.7m, 0.7m, 0.7m, 0.7m,
              0m
    ];

    private readonly decimal[] _pesos;
    private readonly BalancaSerial? _toledo;
    private readonly Lock _lock = new();
    private int _indice;

    public BalancaVirtual(IEnumerable<decimal>? pesos = null, IProtocoloBalanca? protocolo = null)
    {
        // An empty sequence is rejected because Proxima takes the next index modulo the array
        // length, which would divide by zero.
        _pesos = (pesos ?? SequenciaPadrao).ToArray();
        if (_pesos.Length == 0)
            throw new ArgumentException("Informe ao menos um peso.", nameof(pesos));
        Protocolo = protocolo ?? ProtocolosBalanca.Obter(ProtocolosBalanca.IdPadrao);
    }

    /// <summary>
    /// The empty weight array is never indexed here, since LerAsync and TestarAsync return through
    /// _toledo before reaching Proxima.
    /// </summary>
    private BalancaVirtual(IProtocoloBalanca protocolo, BalancaSerial toledo)
    {
        _pesos = [];
        Protocolo = protocolo;
        _toledo = toledo;
    }

    public IProtocoloBalanca Protocolo { get; }

    public Task<LeituraBalanca?> LerAsync(CancellationToken ct = default)
    {
        if (_toledo is not null) return _toledo.LerAsync(ct);
        ct.ThrowIfCancellationRequested();
        return Task.FromResult<LeituraBalanca?>(Proxima());
    }

    public Task<ResultadoTesteBalanca> TestarAsync(CancellationToken ct = default)
    {
        if (_toledo is not null) return _toledo.TestarAsync(ct);
        ct.ThrowIfCancellationRequested();
        var leitura = Proxima();
        return Task.FromResult(new ResultadoTesteBalanca(
            leitura,
            System.Text.Encoding.ASCII.GetBytes(leitura.TextoBruto),
            null,
            TimeSpan.Zero));
    }

    public ValueTask DisposeAsync() => _toledo?.DisposeAsync() ?? ValueTask.CompletedTask;

    /// <summary>
    /// Protocolo real do Prix 3, alimentado por um prato simulado.
    /// </summary>
    public static BalancaVirtual SimularToledoPrix3(IProtocoloBalanca? protocolo = null)
    {
        // The serial reader always gets the default protocol and a factory that builds the plate
        // simulator from the demonstration script, the system clock and Environment.TickCount; the
        // protocol argument sets only the Protocolo this wrapper reports.
        var toledo = new BalancaSerial(
            ProtocolosBalanca.Obter(ProtocolosBalanca.IdPadrao),
            ConfiguracaoSerial.Padrao("VIRTUAL"),
            null,
            false,
            null,
            () => new SimuladorToledoPrix3(CriarRoteiroDemonstracao(), TimeProvider.System, Environment.TickCount),
            null);
        return new BalancaVirtual(protocolo ?? ProtocolosBalanca.Obter(ProtocolosBalanca.IdPadrao), toledo);
    }

    /// <summary>
    /// One cycle lasts 24.4 s: 0.425 kg settles, is bumped, rests and is removed, then 0.710 kg and
    /// 0.380 kg are placed and removed in turn.
    /// </summary>
    internal static RoteiroPrato CriarRoteiroDemonstracao()
    {
        return new RoteiroPrato()
            .Estavel(0.425m, TimeSpan.FromSeconds(4))
            .Esbarrao(TimeSpan.FromMilliseconds(400))
            .Parado(TimeSpan.FromSeconds(2))
            .Retirar(TimeSpan.FromMilliseconds(600))
            .Vazio(TimeSpan.FromSeconds(3))
            .Colocar(0.710m, TimeSpan.FromSeconds(1))
            .Parado(TimeSpan.FromSeconds(3))
            .Retirar(TimeSpan.FromMilliseconds(300))
            .Vazio(TimeSpan.FromMilliseconds(700))
            .Colocar(0.380m, TimeSpan.FromMilliseconds(800))
            .Parado(TimeSpan.FromSeconds(4))
            .Retirar(TimeSpan.FromMilliseconds(600))
            .Vazio(TimeSpan.FromSeconds(4))
            .Repetir();
    }

    private LeituraBalanca Proxima()
    {
        decimal peso;
        lock (_lock)
        {
            peso = _pesos[_indice];
            // With the default 55 values, index 54 yields the final zero and the next call starts
            // over at 0.4.
            _indice = (_indice + 1) % _pesos.Length;
        }

        // Stability is never reported, and invariant culture makes 0.4 render as "VIRTUAL 0.400
        // kg" on any locale.
        return new LeituraBalanca(
            PesoBrutoKg: peso,
            Instavel: false,
            Negativo: peso < 0m,
            TextoBruto: string.Create(CultureInfo.InvariantCulture, $"VIRTUAL {peso:0.000} kg"));
    }
}
