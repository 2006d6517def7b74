/*
 * Reads a weight from a serial scale card by sending the protocol's request command and
 * interpreting the ASCII reply. LerAsync and TestarAsync both go through ExecutarAsync, which
 * holds _exclusao so only one operation uses the port at a time. ExecutarAsync opens or reuses the
 * port in TentarAbrirPorta. LerDaPortaAsync then resends and receives, through ReceberAsync or
 * AcumularAsync, until the protocol accepts a reply or TempoMaximoLeitura runs out. The open port
 * is kept in _porta between calls and dropped after any communication error, so the next call
 * reopens it. Errors are returned as a message in ResultadoTesteBalanca rather than thrown, except
 * caller cancellation and use after disposal.
 */
using System.Diagnostics.CodeAnalysis;
using BalancaAutomatica.Balanca.Protocolos;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace BalancaAutomatica.Balanca.Serial;

/// <summary>
/// Lê uma balança pela porta serial, mantendo a porta aberta e reutilizando-a em leituras
/// subsequentes do mesmo cartão. Se a comunicação falhar, a porta é reaberta na próxima leitura.
/// </summary>
public sealed partial class BalancaSerial : IBalanca, IAsyncDisposable
{
    private readonly ILogger _logger;
    private readonly bool _logarLeiturasBrutas;
    private readonly OpcoesLeituraSerial _opcoes;

    /// <summary>
    /// The public constructor binds this to a PortaSerialSistema for the configuration; the
    /// internal one lets another IPortaSerial be supplied.
    /// </summary>
    private readonly Func<IPortaSerial> _criarPorta;
    /// <summary>
    /// Allows one holder at a time; ExecutarAsync and DisposeAsync hold it whenever they touch
    /// _porta.
    /// </summary>
    private readonly SemaphoreSlim _exclusao = new(1, 1);
    /// <summary>
    /// Drives both Cronometro and Task.Delay, so every timeout here follows this provider rather
    /// than the wall clock.
    /// </summary>
    private readonly TimeProvider _tempo;

    /// <summary>
    /// Checked once before waiting on _exclusao and again after acquiring it, because disposal can
    /// begin while a read is waiting.
    /// </summary>
    private bool _descartada;
    /// <summary>
    /// Stays true from an open failure until the next successful open. It picks warning versus
    /// debug for failures and "opened" versus "reopened" for success.
    /// </summary>
    private bool _falhaAberturaRegistrada;
    /// <summary>
    /// Null when no port is open; FecharPorta clears it and TentarAbrirPorta sets it only after
    /// Abrir succeeds.
    /// </summary>
    private IPortaSerial? _porta;

    public BalancaSerial(
        IProtocoloBalanca protocolo,
        ConfiguracaoSerial configuracao,
        ILogger<BalancaSerial>? logger = null,
        bool logarLeiturasBrutas = false,
        OpcoesLeituraSerial? opcoes = null)
        : this(protocolo, configuracao, logger, logarLeiturasBrutas, opcoes,
            () => new PortaSerialSistema(configuracao))
    {
    }

    internal BalancaSerial(
        IProtocoloBalanca protocolo,
        ConfiguracaoSerial configuracao,
        ILogger? logger,
        bool logarLeiturasBrutas,
        OpcoesLeituraSerial? opcoes,
        Func<IPortaSerial> criarPorta,
        TimeProvider? relogio = null)
    {
        ArgumentNullException.ThrowIfNull(protocolo);
        ArgumentNullException.ThrowIfNull(configuracao);

        // All validation messages are joined with spaces, so no instance is ever built with
        // invalid parameters.
        var erros = configuracao.Validar();
        if (erros.Count > 0)
            throw new ArgumentException(string.Join(" ", erros), nameof(configuracao));

        Protocolo = protocolo;
        Configuracao = configuracao;
        _logger = logger ?? NullLogger.Instance;
        _logarLeiturasBrutas = logarLeiturasBrutas;
        _opcoes = opcoes ?? OpcoesLeituraSerial.Padrao;
        _criarPorta = criarPorta;
        _tempo = relogio ?? TimeProvider.System;
    }

    /// <summary>Configuração de comunicação usada por esta instância.</summary>
    public ConfiguracaoSerial Configuracao { get; }

    /// <summary>Protocolo interpretado por esta balança.</summary>
    public IProtocoloBalanca Protocolo { get; }

    /// <inheritdoc />
    public async Task<LeituraBalanca?> LerAsync(CancellationToken ct = default)
        => (await ExecutarAsync(ct).ConfigureAwait(false)).Leitura;

    /// <inheritdoc />
    public Task<ResultadoTesteBalanca> TestarAsync(CancellationToken ct = default)
        => ExecutarAsync(ct);

    /// <inheritdoc />
    public async ValueTask DisposeAsync()
    {
        if (_descartada) return;
        _descartada = true;

        // Waits for any read in progress to release before closing the port under it.
        await _exclusao.WaitAsync().ConfigureAwait(false);
        try { FecharPorta(); } finally { _exclusao.Release(); }
    }

    /// <summary>Tenta comunicação com os parâmetros informados, sem aplicá-los.</summary>
    public static async Task<ResultadoTesteBalanca> TestarConfiguracaoAsync(
        IProtocoloBalanca protocolo,
        ConfiguracaoSerial configuracao,
        ILogger<BalancaSerial>? logger = null,
        OpcoesLeituraSerial? opcoes = null,
        CancellationToken ct = default)
    {
        // Validating here returns bad parameters as a result message instead of the
        // ArgumentException the constructor would throw.
        var erros = configuracao.Validar();
        if (erros.Count > 0)
            return new ResultadoTesteBalanca(null, [], string.Join(" ", erros), TimeSpan.Zero);

        // Raw responses are always logged for a test, and await using closes the temporary port
        // when the test ends.
        await using var balanca = new BalancaSerial(protocolo, configuracao, logger, logarLeiturasBrutas: true, opcoes);
        return await balanca.TestarAsync(ct).ConfigureAwait(false);
    }

    private async Task<ResultadoTesteBalanca> ExecutarAsync(CancellationToken ct)
    {
        ObjectDisposedException.ThrowIf(_descartada, this);

        // Acquired outside the try, so a wait cancelled by ct throws without reaching the Release
        // in finally.
        await _exclusao.WaitAsync(ct).ConfigureAwait(false);
        var relogio = new Cronometro(_tempo);
        var tentativa = new TentativaLeitura();

        try
        {
            if (_descartada)
                return new ResultadoTesteBalanca(null, [], "Balança descartada.", relogio.Elapsed);

            if (!TentarAbrirPorta(out var porta, out var erro))
                return new ResultadoTesteBalanca(null, [], erro, relogio.Elapsed);

            var leitura = await LerDaPortaAsync(porta, relogio, tentativa, ct).ConfigureAwait(false);
            if (leitura is null)
            {
                // UltimaResposta is set only for non-empty replies, so length zero means no reply
                // was ever received.
                var motivo = tentativa.UltimaResposta.Length == 0
                    ? "A balança não respondeu."
                    : "A resposta da balança não é válida para o modelo configurado.";

                LogSemLeitura(_logger, Configuracao.Porta, Protocolo.Nome, motivo);
                return new ResultadoTesteBalanca(null, tentativa.UltimaResposta, motivo, relogio.Elapsed);
            }

            return new ResultadoTesteBalanca(leitura, tentativa.UltimaResposta, null, relogio.Elapsed);
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
            // Only cancellation from the caller's token propagates; the port stays open for the
            // next call.
            throw;
        }
        catch (Exception erro)
        {
            LogFalhaComunicacao(_logger, erro, Configuracao.Porta);
            // Any other error drops the port, so the next call creates and opens a fresh one.
            FecharPorta();
            return new ResultadoTesteBalanca(null, tentativa.UltimaResposta,
                $"Falha de comunicação: {erro.Message}", relogio.Elapsed);
        }
        finally
        {
            _exclusao.Release();
        }
    }

    private async Task<LeituraBalanca?> LerDaPortaAsync(
        IPortaSerial porta,
        Cronometro relogio,
        TentativaLeitura tentativa,
        CancellationToken ct)
    {
        // Protocols that implement IProtocoloAcumulativo gather several blocks per request instead
        // of a single silence-terminated block.
        var acumulativo = Protocolo as IProtocoloAcumulativo;

        // The budget runs from the Cronometro started in ExecutarAsync, so time spent opening the
        // port counts against it.
        while (relogio.Elapsed < _opcoes.TempoMaximoLeitura)
        {
            // Descarta qualquer coisa deixada por uma resposta tardia de um envio anterior.
            porta.DescartarEntrada();
            Enviar(porta);

            var resposta = acumulativo is null
                ? await ReceberAsync(porta, _opcoes.TempoEsperaResposta, relogio, ct).ConfigureAwait(false)
                : await AcumularAsync(porta, acumulativo, relogio, ct).ConfigureAwait(false);

            if (_logarLeiturasBrutas)
                LogRespostaBruta(_logger, Configuracao.Porta,
                    resposta.Length == 0 ? "<VAZIO>" : ResultadoTesteBalanca.TornarLegivel(resposta));

            if (resposta.Length == 0)
            {
                // An empty reply counts as a reading only when the protocol allows it and at least
                // TempoMinimoParaAceitarVazio has passed; otherwise the loop sends the command
                // again.
                if (Protocolo.AceitaRespostaVazia &&
                    relogio.Elapsed >= _opcoes.TempoMinimoParaAceitarVazio &&
                    Protocolo.TentarInterpretar(string.Empty, out var leituraVazia))
                {
                    return leituraVazia;
                }
                continue;
            }

            // Stored before interpretation so a reply the protocol rejects is still returned and
            // explained as invalid.
            tentativa.UltimaResposta = resposta;
            // Decoded as ASCII, so any byte above 127 reaches the protocol as '?'.
            if (Protocolo.TentarInterpretar(System.Text.Encoding.ASCII.GetString(resposta), out var leitura))
                return leitura;
        }

        return null;
    }

    private async Task<byte[]> ReceberAsync(
        IPortaSerial porta,
        TimeSpan esperaPrimeiroByte,
        Cronometro relogio,
        CancellationToken ct)
    {
        var recebidos = new List<byte>();
        var bloco = new byte[256];
        var inicio = relogio.Elapsed;
        // Tracks the time of the last received byte; the silence gap is measured from it.
        var ultimoByte = inicio;

        while (true)
        {
            var disponiveis = porta.BytesDisponiveis;
            if (disponiveis > 0)
            {
                // Reads at most one 256-byte block per poll; lidos can be smaller than requested.
                var lidos = porta.Ler(bloco, 0, Math.Min(disponiveis, bloco.Length));
                recebidos.AddRange(bloco.AsSpan(0, lidos));
                ultimoByte = relogio.Elapsed;

                // The check happens after a whole block is added, so the result can exceed
                // TamanhoMaximoResposta by up to 255 bytes, e.g. max 300 with two full blocks
                // returns 512.
                if (recebidos.Count >= _opcoes.TamanhoMaximoResposta)
                    return recebidos.ToArray();
            }
            else if (recebidos.Count == 0)
            {
                // Before the first byte, gives up at esperaPrimeiroByte from this call's start or
                // at the overall limit, whichever comes first.
                if (relogio.Elapsed - inicio >= esperaPrimeiroByte ||
                    relogio.Elapsed >= _opcoes.TempoMaximoLeitura)
                    return [];
            }
            else if (relogio.Elapsed - ultimoByte >= _opcoes.IntervaloSilencio ||
                     relogio.Elapsed >= _opcoes.TempoMaximoLeitura)
            {
                return recebidos.ToArray();
            }

            // Waiting on _tempo keeps polling in step with the injected clock; cancelling ct
            // throws out of the loop.
            await Task.Delay(_opcoes.IntervaloVerificacao, _tempo, ct).ConfigureAwait(false);
        }
    }

    private async Task<byte[]> AcumularAsync(
        IPortaSerial porta,
        IProtocoloAcumulativo protocolo,
        Cronometro relogio,
        CancellationToken ct)
    {
        var acumulado = new List<byte>();
        var inicio = relogio.Elapsed;

        while (acumulado.Count < _opcoes.TamanhoMaximoResposta)
        {
            // Remaining time is the smaller of what is left of the window and of the overall
            // budget. For example, a 2 s window started at 1 s, now 1.5 s, with a 2.2 s limit
            // gives min(1.5, 0.7) = 0.7 s.
            var restante = Min(_opcoes.JanelaAcumulacao - (relogio.Elapsed - inicio),
                _opcoes.TempoMaximoLeitura - relogio.Elapsed);
            if (restante <= TimeSpan.Zero)
                break;

            var bloco = await ReceberAsync(porta, restante, relogio, ct).ConfigureAwait(false);
            if (bloco.Length == 0)
                break;

            acumulado.AddRange(bloco);
            // The whole accumulation is decoded each round, so the protocol judges all bytes since
            // the command, not just the new block.
            var texto = System.Text.Encoding.ASCII.GetString(acumulado.ToArray());
            if (protocolo.RespostaConfirmada(texto))
                break;

            // Resends without discarding input, so bytes already accumulated are kept.
            if (protocolo.DeveReenviarComando(texto))
                Enviar(porta);
        }

        return acumulado.ToArray();
    }

    private void Enviar(IPortaSerial porta) => porta.Escrever(Protocolo.ComandoSolicitacao.Span);

    private bool TentarAbrirPorta([NotNullWhen(true)] out IPortaSerial? porta, [NotNullWhen(false)] out string? erro)
    {
        erro = null;

        // Reuses the port only while it reports open; a closed stale instance is disposed by
        // FecharPorta below.
        if (_porta is { EstaAberta: true } aberta)
        {
            porta = aberta;
            return true;
        }

        FecharPorta();
        porta = null;
        IPortaSerial? candidata = null;
        try
        {
            candidata = _criarPorta();
            candidata.Abrir();
            porta = _porta = candidata;
            if (_falhaAberturaRegistrada) LogPortaReaberta(_logger, Configuracao.Porta);
            else LogPortaAberta(_logger, Configuracao.ToString(), Protocolo.Nome);
            _falhaAberturaRegistrada = false;
            return true;
        }
        catch (Exception ex)
        {
            // A port that failed to open is disposed here, and _porta stays null after the earlier
            // FecharPorta.
            candidata?.Dispose();
            erro = $"Não foi possível abrir a porta {Configuracao.Porta}: {ex.Message}";
            if (_falhaAberturaRegistrada) LogFalhaAberturaRepetida(_logger, Configuracao.Porta, ex.Message);
            else LogFalhaAbertura(_logger, ex, Configuracao.Porta);
            _falhaAberturaRegistrada = true;
            return false;
        }
    }

    private void FecharPorta()
    {
        // Cleared before Dispose so that, even if Dispose throws, the old port is forgotten and
        // the next open creates a new one.
        var porta = _porta;
        _porta = null;
        if (porta is null) return;
        try { porta.Dispose(); }
        catch (Exception erro) { LogFalhaFechamento(_logger, erro, Configuracao.Porta); }
    }

    private static TimeSpan Min(TimeSpan a, TimeSpan b) => a < b ? a : b;

    [LoggerMessage(Level = LogLevel.Information, Message = "Balança conectada em {Configuracao} ({Protocolo}).")]
    private static partial void LogPortaAberta(ILogger logger, string configuracao, string protocolo);

    [LoggerMessage(Level = LogLevel.Information, Message = "Balança reconectada na porta {Porta}.")]
    private static partial void LogPortaReaberta(ILogger logger, string porta);

    [LoggerMessage(Level = LogLevel.Warning, Message = "Não foi possível abrir a porta {Porta} da balança.")]
    private static partial void LogFalhaAbertura(ILogger logger, Exception ex, string porta);

    [LoggerMessage(Level = LogLevel.Debug, Message = "Porta {Porta} da balança continua indisponível: {Motivo}")]
    private static partial void LogFalhaAberturaRepetida(ILogger logger, string porta, string motivo);

    [LoggerMessage(Level = LogLevel.Warning, Message = "Falha de comunicação com a balança na porta {Porta}; a porta será reaberta.")]
    private static partial void LogFalhaComunicacao(ILogger logger, Exception ex, string porta);

    [LoggerMessage(Level = LogLevel.Debug, Message = "Erro ao fechar a porta {Porta} da balança.")]
    private static partial void LogFalhaFechamento(ILogger logger, Exception ex, string porta);

    [LoggerMessage(Level = LogLevel.Debug, Message = "Sem leitura da balança {Porta} ({Protocolo}): {Motivo}")]
    private static partial void LogSemLeitura(ILogger logger, string porta, string protocolo, string motivo);

    /// <summary>
    /// Logged at Information, but only called when _logarLeiturasBrutas is set.
    /// </summary>
    [LoggerMessage(Level = LogLevel.Information, Message = "Balança {Porta} respondeu: {Resposta}")]
    private static partial void LogRespostaBruta(ILogger logger, string porta, string resposta);
}
