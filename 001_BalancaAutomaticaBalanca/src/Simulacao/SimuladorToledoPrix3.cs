using System.Globalization;
using System.Text;
using BalancaAutomatica.Balanca.Serial;

namespace BalancaAutomatica.Balanca.Simulacao;

/// <summary>
/// Simula uma Toledo Prix 3, mas o ponto de integração é a
/// <see cref="IPortaSerial"/> e não o protocolo: tudo que a biblioteca faz com uma
/// porta série real — abrir, descartar entrada, enviar o ENQ e ler byte a byte com
/// um prazo final — acontece igual contra este dublê.
/// <para>
/// A diferença é apenas de onde a resposta vem: em lugar da linha, ela é inventada
/// a partir do roteiro e da hora em que o ENQ "chega" à balança simulada. A hora é
/// só um número que o teste fornece, o que permite encenar exatamente as condições
/// que em bancada são impossíveis de reproduzir: resposta atrasada, resposta apenas
/// corrompida, pausa no meio do quadro, balança que cala e a perda da única resposta
/// válida do intervalo.
/// </para>
/// </summary>
internal sealed class SimuladorToledoPrix3 : IPortaSerial
{
    public const byte Stx = 0x02;
    public const byte Etx = 0x03;
    public const byte Enq = 0x05;

    private readonly Random _aleatorio;
    private readonly long _inicio;

    /// <summary>Relógio do roteiro. Os testes o passam para avançar o tempo sem dormir de verdade.</summary>
    private readonly TimeProvider _relogio;
    /// <summary>
    /// Queue of scheduled bytes with their arrival tick, kept sorted by arrival; reads and discards
    /// only see entries whose arrival is at or before now.
    /// </summary>
    private readonly List<(long Chegada, byte Valor)> _linha = new();
    private readonly Lock _lock = new();
    private readonly RoteiroPrato _roteiro;
    private readonly List<string> _respostas = [];
    /// <summary>
    /// Tick at which the last scheduled reply finishes arriving, so a later reply can never overlap
    /// an earlier one on the line.
    /// </summary>
    private long _fimTransmissao;
    private int _solicitacoes;

    public SimuladorToledoPrix3(RoteiroPrato roteiro, TimeProvider relogio, int semente = 3)
    {
        ArgumentNullException.ThrowIfNull(roteiro);
        ArgumentNullException.ThrowIfNull(relogio);
        _roteiro = roteiro;
        _relogio = relogio;
        _aleatorio = new Random(semente);
        _inicio = relogio.GetTimestamp();
    }

    /// <summary>Velocidade da linha, em bit/s.</summary>
    public int BaudRate { get; init; } = 9600;

    /// <summary>
    /// Folga entre o ENQ chegar e o quadro começar a sair. Não existe resposta no mesmo
    /// instante do byte que a pediu, e é esse intervalo que torna o "descartar a entrada
    /// antes" um problema de verdade.
    /// </summary>
    public TimeSpan AtrasoMinimo { get; init; } = TimeSpan.FromMilliseconds(20);

    /// <summary>Variação sorteada a cada resposta, dentro da folga acima.</summary>
    public TimeSpan AtrasoMaximo { get; init; } = TimeSpan.FromMilliseconds(80);

    /// <summary>Divisão da balança: 5 g.</summary>
    public decimal DivisaoKg { get; init; } = 0.005m;

    /// <summary>
    /// Capacidade da balança. Acima dela a resposta indica sobrecarga; abaixo de zero,
    /// peso negativo.
    /// </summary>
    public decimal CapacidadeKg { get; init; } = 15m;

    /// <summary>Quanto a falha "atrasada" demora a mais para chegar.</summary>
    public TimeSpan AtrasoRespostaAtrasada { get; init; } = TimeSpan.FromMilliseconds(250);

    /// <summary>Pausa entre dois bytes do quadro na falha "pausa no meio".</summary>
    public TimeSpan DuracaoPausaNoMeio { get; init; } = TimeSpan.FromMilliseconds(120);

    /// <summary>Baud da saída do computador. Diferente de <see cref="BaudRate"/>, cada byte da resposta chega com o bit 7 ligado.</summary>
    public int? BaudRateComputador { get; init; }

    /// <summary>Ecoa cada byte enviado de volta pela linha.</summary>
    public bool Eco { get; init; }

    /// <summary>Falhas por pedido. O segundo argumento é o tempo corrido desde o início do roteiro.</summary>
    public Func<int, TimeSpan, FalhaResposta>? Falhas { get; set; }

    /// <summary>Pedidos (ENQ) recebidos.</summary>
    public int Solicitacoes
    {
        get
        {
            using var _ = _lock.EnterScope();
            return _solicitacoes;
        }
    }

    /// <summary>O que foi gerado em cada pedido, com a falha aplicada entre colchetes.</summary>
    public IReadOnlyList<string> Respostas
    {
        get
        {
            using var _ = _lock.EnterScope();
            // Returns a copy taken under the lock, so callers can enumerate while replies keep
            // being added.
            return [.. _respostas];
        }
    }

    /// <summary>Tempo corrido desde a criação do simulador.</summary>
    public TimeSpan Instante => _relogio.GetElapsedTime(_inicio);

    /// <summary>Ticks que um byte ocupa na linha: 100.000.000 / bit/s.</summary>
    private long TicksPorByte => 100_000_000L / BaudRate;

    public bool EstaAberta { get; private set; }

    public int BytesDisponiveis
    {
        get
        {
            using var _ = _lock.EnterScope();
            var agora = Agora();
            return _linha.Count(b => b.Chegada <= agora);
        }
    }

    public void Abrir()
    {
        using var _ = _lock.EnterScope();
        _linha.Clear();
        EstaAberta = true;
    }

    public int Ler(byte[] buffer, int offset, int quantidade)
    {
        using var _ = _lock.EnterScope();
        var agora = Agora();
        var quantos = 0;
        // Stops at the first byte not yet due; since the queue is sorted, nothing later can be due
        // either.
        while (quantos < quantidade && _linha.Count > 0 && _linha[0].Chegada <= agora)
        {
            buffer[offset + quantos] = _linha[0].Valor;
            _linha.RemoveAt(0);
            quantos++;
        }
        return quantos;
    }

    public void Escrever(ReadOnlySpan<byte> dados)
    {
        using var _ = _lock.EnterScope();
        if (!EstaAberta)
        {
            throw new InvalidOperationException("A porta está fechada.");
        }
        var agora = Agora();
        if (Eco)
        {
            for (var i = 0; i < dados.Length; i++)
            {
                // Echo bytes arrive one byte time apart starting one byte after the write,
                // independent of any reply timing.
                Agendar(agora + ((i + 1) * TicksPorByte), dados[i]);
            }
        }
        // Every ENQ in the buffer triggers its own reply, all stamped with the same arrival
        // instant.
        foreach (var valor in dados)
        {
            if (valor == Enq)
            {
                Responder(agora);
            }
        }
    }

    public void DescartarEntrada()
    {
        using var _ = _lock.EnterScope();
        var agora = Agora();
        // Só sai o que já chegou; bytes ainda a caminho continuam na linha.
        _linha.RemoveAll(b => b.Chegada <= agora);
    }

    public void Dispose()
    {
        using var _ = _lock.EnterScope();
        EstaAberta = false;
        _linha.Clear();
    }

    /// <summary>
    /// Falha aleatória, mas reproduzível por semente. <paramref name="taxa"/> é a chance
    /// de um pedido falhar; o tipo sorteado sai da lista <paramref name="tipos"/>.
    /// <para>Rodar cada cenário com várias sementes testa contra combinações de falhas
    /// que não foram escolhidas de antemão.</para>
    /// </summary>
    public static Func<int, TimeSpan, FalhaResposta> FalhasAleatorias(
        double taxa,
        int semente,
        params FalhaResposta[] tipos)
    {
        if (tipos.Length == 0)
        {
            throw new ArgumentException("Informe ao menos um tipo de falha.", nameof(tipos));
        }
        var dado = new Random(semente);
        // One shared generator: the sequence of outcomes depends on call order, not on the request
        // index, which is ignored.
        return (_, _) => dado.NextDouble() < taxa
            ? tipos[dado.Next(tipos.Length)]
            : FalhaResposta.Nenhuma;
    }

    /// <summary>Conteúdo ASCII de 5 caracteres submetido pela Prix 3 a partir do estado.</summary>
    public string Conteudo(TrechoRoteiro estado)
    {
        if (estado.EmMovimento)
        {
            return "IIIII";
        }
        // Arredonda antes de decidir o sinal: o que chega abaixo de meia divisão no
        // zero sai como "00000", sem sinal — nunca como negativo.
        var quantos = Math.Round(estado.PesoKg / DivisaoKg, MidpointRounding.AwayFromZero);
        var peso = quantos * DivisaoKg;
        if (peso < 0) return "NNNNN";
        if (peso > CapacidadeKg) return "SSSSS";
        // Grams, zero-padded: 1.235 kg becomes "01235".
        return ((int)(peso * 1000)).ToString("00000", CultureInfo.InvariantCulture);
    }

    private long Agora() => Instante.Ticks;

    private void Responder(long agora)
    {
        // The counter advances even for replies that are later suppressed, so fault indices keep
        // counting missing replies.
        var solicitacao = _solicitacoes++;
        var falha = Falhas?.Invoke(solicitacao, TimeSpan.FromTicks(agora)) ?? FalhaResposta.Nenhuma;

        // PesoZero replaces only the content; the frame is still built and sent normally.
        var conteudo = falha == FalhaResposta.PesoZero
            ? "00000"
            : Conteudo(_roteiro.EstadoEm(TimeSpan.FromTicks(agora)));
        // O registro guarda o conteúdo e, entre colchetes, a falha aplicada.
        _respostas.Add(falha == FalhaResposta.Nenhuma ? conteudo : $"{conteudo} [{falha}]");

        if (falha == FalhaResposta.SemResposta)
        {
            return;
        }

        // Quadro base STX + 5 + ETX; cada falha só rearranja os bytes.
        List<byte> quadro = [Stx, .. Encoding.ASCII.GetBytes(conteudo), Etx];
        switch (falha)
        {
            case FalhaResposta.Cortada:
                // Leaves STX and the first two content characters; ETX never arrives.
                quadro.RemoveRange(3, quadro.Count - 3); // só STX e começo do conteúdo
                break;
            case FalhaResposta.ByteCorrompido:
                // Flips bit 6 of the third content character; a '0' (0x30) becomes 'p' (0x70).
                quadro[3] ^= 0x40; // dígito '0' (0x30) torna-se caractere inválido (0x70)
                break;
            case FalhaResposta.DigitoTrocado:
                if (char.IsAsciiDigit((char)quadro[3]))
                {
                    // Rotates the digit by five, e.g. '3' becomes '8', so the frame still looks
                    // well-formed.
                    quadro[3] = (byte)('0' + ((quadro[3] - '0' + 5) % 10)); // continua dígito: passa na checagem
                }
                break;
            case FalhaResposta.Lixo:
                quadro.InsertRange(0, [0x00, 0x00]);
                break;
            case FalhaResposta.Duplicada:
                // ToArray takes a snapshot first, so the frame is appended once rather than
                // growing while being read.
                quadro.AddRange(quadro.ToArray());
                break;
        }

        // Computador em baud diferente do da balança: cada byte chega com o bit 7 ligado.
        if (BaudRateComputador is { } baudComputador && baudComputador != BaudRate)
        {
            for (var i = 0; i < quadro.Count; i++)
            {
                quadro[i] |= 0x80;
            }
        }

        // The upper bound of Next is exclusive, hence the +1 so AtrasoMaximo itself can be drawn;
        // both bounds are truncated to whole milliseconds.
        var atraso = TimeSpan.FromMilliseconds(_aleatorio.Next(
            (int)AtrasoMinimo.TotalMilliseconds,
            (int)AtrasoMaximo.TotalMilliseconds + 1));
        var espera = atraso.Ticks;
        if (falha == FalhaResposta.Atrasada)
        {
            espera += AtrasoRespostaAtrasada.Ticks;
        }

        // Uma única linha: o quadro seguinte começa depois do final deste.
        var inicio = Math.Max(agora + espera, _fimTransmissao);
        for (var i = 0; i < quadro.Count; i++)
        {
            // Each byte arrives one byte time after the previous, so the first arrives one byte
            // time after the start.
            inicio += TicksPorByte;
            // The pause goes before the fourth byte, splitting the frame after STX and two content
            // characters.
            if (falha == FalhaResposta.PausaNoMeio && i == 3)
            {
                inicio += DuracaoPausaNoMeio.Ticks;
            }
            Agendar(inicio, quadro[i]);
        }
        _fimTransmissao = inicio;
    }

    /// <summary>Mantém a fila do byte mais antigo para o mais novo, mesmo com bytes fora de ordem.</summary>
    private void Agendar(long chegada, byte valor)
    {
        // Inserting after the last entry with an equal or earlier arrival keeps ties in scheduling
        // order, so interleaved echo and reply bytes stay sorted.
        var posicao = _linha.FindLastIndex(b => b.Chegada <= chegada) + 1;
        _linha.Insert(posicao, (chegada, valor));
    }
}
