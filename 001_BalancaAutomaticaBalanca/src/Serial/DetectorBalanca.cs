using System.IO.Ports;
using BalancaAutomatica.Balanca.Protocolos;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace BalancaAutomatica.Balanca.Serial;

/// <summary>
/// Procura uma balança entre as portas seriais informadas: tenta os formatos mais comuns (9600/8/N/1 primeiro, depois
/// 7/E/1 para os protocolos antigos de balança também distribuídos em 7 dados + paridade par) em cada porta e
/// interpreta a resposta com os protocolos conhecidos da aplicação. Abrir uma porta não prova que é uma balança —
/// só uma resposta que passe pela interpretação de um protocolo registrado conta como balança de verdade.
///
/// A prova exigida é que o protocolo envie o próprio comando de solicitação e receba uma resposta de peso real,
/// repetida mais de uma vez — balança desligada ou cabo errado nunca devolvem isso.
/// </summary>
public sealed partial class DetectorBalanca
{
    /// <summary>
    /// Upper bound on requests per format and protocol group. Since three valid answers already
    /// confirm, five leaves room for two empty or incompatible answers after the first valid one.
    /// </summary>
    private const int LeiturasPorFormato = 5;

    /// <summary>Diferença máxima para considerar duas leituras do mesmo peso.</summary>
    private static readonly decimal ToleranciaPesoKg = 0.006m;

    /// <summary>
    /// Janela de busca mais curta que a do operador: cada formato é testado no máximo <c>LeiturasPorFormato</c>
    /// vezes, com tempos de leitura e de espera pela resposta reduzidos.
    /// </summary>
    private static readonly OpcoesLeituraSerial OpcoesBusca = new()
    {
        TempoMaximoLeitura = TimeSpan.FromMilliseconds(800),
        TempoEsperaResposta = TimeSpan.FromMilliseconds(250),
        JanelaAcumulacao = TimeSpan.FromMilliseconds(500)
    };

    private readonly Func<ConfiguracaoSerial, IPortaSerial> _criarPorta;
    private readonly ILogger _logger;
    private readonly OpcoesLeituraSerial _opcoes;
    private readonly TimeProvider? _relogio;

    public DetectorBalanca(ILogger<DetectorBalanca>? logger = null)
        : this(configuracao => new PortaSerialSistema(configuracao), logger, OpcoesBusca, null)
    {
    }

    internal DetectorBalanca(
        Func<ConfiguracaoSerial, IPortaSerial> criarPorta,
        ILogger? logger,
        OpcoesLeituraSerial opcoes,
        TimeProvider? relogio)
    {
        _criarPorta = criarPorta;
        _logger = logger ?? NullLogger.Instance;
        _opcoes = opcoes;
        // The relógio is passed on to BalancaSerial as it stands, so it stays null when the public
        // constructor is used.
        _relogio = relogio;
    }

    /// <summary>Formatos seriais testados para uma porta, em ordem de probabilidade.</summary>
    public static IReadOnlyList<ConfiguracaoSerial> Formatos(string porta) =>
    [
        new(porta, 9600, Parity.None, 8, StopBits.One),
        new(porta, 4800, Parity.None, 8, StopBits.One),
        new(porta, 2400, Parity.None, 8, StopBits.One),
        new(porta, 19200, Parity.None, 8, StopBits.One),
        new(porta, 9600, Parity.Even, 7, StopBits.One),
        new(porta, 4800, Parity.Even, 7, StopBits.One),
        new(porta, 2400, Parity.Even, 7, StopBits.One)
    ];

    public async Task<ResultadoDeteccaoBalanca> ProcurarAsync(
        IReadOnlyList<string> portas,
        IProgress<string>? progresso = null,
        CancellationToken ct = default)
    {
        var encontradas = new List<BalancaEncontrada>();
        var indisponiveis = new List<string>();

        foreach (var porta in portas)
        {
            // Cancellation is checked only between ports. Once a port is being probed, only the
            // awaited tests see the token.
            ct.ThrowIfCancellationRequested();
            progresso?.Report($"Abrindo a porta {porta}...");
            // This is a quick open and close in 9600 8N1, meant to separate busy or missing ports
            // from silent ones. A port that fails here is listed as unavailable and is never
            // probed.
            if (!TentarAbrir(porta, out var motivo))
            {
                indisponiveis.Add($"{porta}: {motivo}");
                continue;
            }

            var encontrada = await ProcurarNaPortaAsync(porta, progresso, ct).ConfigureAwait(false);
            if (encontrada is not null)
            {
                // Protocolos[0] is the preferred candidate: protocols with their own validation
                // come first, then catalog order.
                LogEncontrada(_logger, encontrada.Configuracao.ToString(), encontrada.Protocolos[0].Nome, encontrada.Resposta);
                encontradas.Add(encontrada);
            }
        }

        if (encontradas.Count == 0)
        {
            LogNaoEncontrada(_logger, string.Join(", ", portas));
        }

        // Ports that did not answer appear in PortasTestadas but in neither of the other lists.
        return new ResultadoDeteccaoBalanca(encontradas, portas, indisponiveis);
    }

    /// <summary>
    /// Os protocolos do catálogo agrupados por comando de solicitação; o grupo do Toledo Prix-3 vem primeiro e, dentro
    /// dele, o próprio Toledo Prix-3 abre a lista.
    /// </summary>
    private static IEnumerable<IReadOnlyList<IProtocoloBalanca>> GruposPorComando() =>
        ProtocolosBalanca.Todos
            .GroupBy(p => Convert.ToHexString(p.ComandoSolicitacao.Span))
            .OrderByDescending(g => g.Any(p => p.Id == ProtocolosBalanca.IdPadrao))
            .Select(g => (IReadOnlyList<IProtocoloBalanca>)g
                .OrderByDescending(p => p.Id == ProtocolosBalanca.IdPadrao)
                .ToList());

    /// <summary>
    /// Protocolos deste grupo que interpretam a resposta recebida, primeiro os que têm validação própria e depois na
    /// ordem do catálogo. Só compara a resposta já recebida — não acrescenta nenhuma leitura de porta.
    /// </summary>
    private static List<IProtocoloBalanca> Compativeis(
        IReadOnlyList<IProtocoloBalanca> grupo,
        ResultadoTesteBalanca resultado)
    {
        // An empty answer, or one with a byte outside the frame set, yields no candidates, so
        // noise at the wrong baud rate never reaches a parser.
        if (resultado.BytesBrutos.Length == 0 || !RespostaLimpa(resultado.BytesBrutos))
        {
            return [];
        }

        var texto = resultado.TextoBruto;
        return grupo
            .Where(p => p.TentarInterpretar(texto, out _))
            .OrderByDescending(p => p is ProtocoloBase { PossuiValidacaoPropria: true })
            .ThenBy(p => IndiceCatalogo(p))
            .ToList();
    }

    /// <summary>
    /// Só ASCII imprimível e os bytes de controle que as balanças usam nos quadros (STX/ETX, LF, CR, ESC). Qualquer
    /// outro byte significa que a porta pertence a outro aparelho, não a esta balança, e a resposta não conta.
    /// </summary>
    private static bool RespostaLimpa(byte[] bytes)
    {
        // Example: 0x80 or 0x00 anywhere in the answer rejects the whole answer.
        return bytes.All(b => b is >= 32 and < 127 or 0x02 or 0x03 or 0x0A or 0x0D or 0x1B);
    }

    private static int IndiceCatalogo(IProtocoloBalanca protocolo)
    {
        for (var i = 0; i < ProtocolosBalanca.Todos.Count; i++)
        {
            if (ReferenceEquals(ProtocolosBalanca.Todos[i], protocolo))
            {
                return i;
            }
        }

        // Protocols not found by reference in the catalog sort last.
        return int.MaxValue;
    }

    /// <summary>
    /// Only a stable, non-negative reading without overload counts toward the two-reading match.
    /// Other valid answers still count toward the three-answer rule.
    /// </summary>
    private static bool Informativa(LeituraBalanca? leitura) =>
        leitura is { Instavel: false, Negativo: false, Sobrecarga: false };

    private bool TentarAbrir(string porta, out string? motivo)
    {
        motivo = null;
        try
        {
            // Primeiro formato da lista: 9600 8N1.
            var configuracao = Formatos(porta)[0];
            using var teste = _criarPorta(configuracao);
            teste.Abrir();
            return true;
        }
        catch (UnauthorizedAccessException)
        {
            // UnauthorizedAccessException is what an open port held by another process raises, so
            // the reason names that case.
            motivo = "em uso por outro programa (feche o terminal de pesagem ou o programa que usa a balança)";
            return false;
        }
        catch (FileNotFoundException)
        {
            motivo = "não existe neste computador (cabo ou adaptador USB desligado?)";
            return false;
        }
        catch (Exception exception)
        {
            motivo = exception.Message;
            return false;
        }
    }

    private async Task<BalancaEncontrada?> ProcurarNaPortaAsync(string porta, IProgress<string>? progresso, CancellationToken ct)
    {
        // Formato mais provável primeiro; em cada formato, o grupo do Toledo Prix-3 é testado antes dos demais.
        foreach (var formato in Formatos(porta))
        {
            // Only the last space-separated token of the configuration text is shown, for example
            // the frame format after the port and speed.
            progresso?.Report($"Testando {formato.Porta} a {formato.BaudRate} bps ({formato.ToString().Split(' ')[^1]})...");
            foreach (var grupo in GruposPorComando())
            {
                var encontrada = await TestarFormatoAsync(formato, grupo, ct).ConfigureAwait(false);
                if (encontrada is not null)
                {
                    return encontrada;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Testa um grupo de protocolos que compartilham o mesmo comando de solicitação num formato: envia o comando até
    /// <see cref="LeiturasPorFormato"/> vezes. Confirma a balança quando duas leituras estáveis seguidas trazem o
    /// mesmo peso ou quando três respostas válidas foram recebidas; só os protocolos compatíveis com todas as
    /// respostas válidas permanecem candidatos.
    /// </summary>
    private async Task<BalancaEncontrada?> TestarFormatoAsync(
        ConfiguracaoSerial formato,
        IReadOnlyList<IProtocoloBalanca> grupo,
        CancellationToken ct)
    {
        // Each format and group pair gets its own port session, and it is disposed before the next
        // pair opens the same port.
        await using var balanca = new BalancaSerial(
            grupo[0],
            formato,
            logger: null,
            logarLeiturasBrutas: false,
            opcoes: _opcoes,
            criarPorta: () => _criarPorta(formato),
            relogio: _relogio);

        List<IProtocoloBalanca>? compativeis = null;
        LeituraBalanca? ultima = null;
        LeituraBalanca? estavelAnterior = null;
        var resposta = "";
        var validas = 0;
        var confirmado = false;

        for (var tentativa = 0; tentativa < LeiturasPorFormato; tentativa++)
        {
            var teste = await balanca.TestarAsync(ct).ConfigureAwait(false);
            var desteLote = Compativeis(grupo, teste);

            // Sem resposta compatível: descarta o candidato se ainda não houve nenhuma resposta válida.
            if (desteLote.Count == 0)
            {
                // If the first answer is unusable, the group is dropped at once, so a silent
                // format costs one request instead of five.
                if (validas == 0)
                {
                    return null;
                }

                continue;
            }

            // Candidates narrow to the intersection across answers. A protocol must parse every
            // valid answer to survive, and an empty intersection rejects the group.
            compativeis = compativeis is null ? desteLote : compativeis.Where(desteLote.Contains).ToList();
            if (compativeis.Count == 0)
            {
                return null;
            }

            // The weight is parsed with the leading surviving candidate, so the weights being
            // compared come from the same parser.
            compativeis[0].TentarInterpretar(teste.TextoBruto, out ultima);
            resposta = teste.TextoLegivel;
            validas++;

            if (ultima is not null && Informativa(ultima))
            {
                // The tolerance is 0.006 kg. Example: 10.000 and 10.005 match, while 10.000 and
                // 10.010 do not.
                if (estavelAnterior is not null && Math.Abs(estavelAnterior.PesoBrutoKg - ultima.PesoBrutoKg) <= ToleranciaPesoKg)
                {
                    confirmado = true;
                    break;
                }

                estavelAnterior = ultima;
            }

            // This is the fallback for a scale whose readings never settle or differ each time.
            // Three parsable answers in a row of compatible frames are accepted instead.
            if (validas >= 3)
            {
                confirmado = true;
                break;
            }
        }

        // Running out of attempts with fewer than three valid answers and no matching pair returns
        // null, even if some answers parsed.
        return confirmado && compativeis is { Count: > 0 } && ultima is not null
            ? new BalancaEncontrada(formato.Porta, formato, compativeis, ultima, resposta)
            : null;
    }

    [LoggerMessage(Level = LogLevel.Information, Message = "Busca automática: balança encontrada em {Configuracao} ({Protocolo}), resposta {Resposta}.")]
    private static partial void LogEncontrada(ILogger logger, string configuracao, string protocolo, string resposta);

    [LoggerMessage(Level = LogLevel.Information, Message = "Busca automática: nenhuma balança respondeu nas portas {Portas}.")]
    private static partial void LogNaoEncontrada(ILogger logger, string portas);
}
