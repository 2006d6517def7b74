namespace BalancaAutomatica.Balanca.Serial;

/// <summary>
/// Tempos de coleta da porta serial. Usados em produção (<see cref="BalancaSerial"/>, padrão da propriedade
/// <c>Padrao</c>) e, com valores encurtados, na busca automática (<see cref="DetectorBalanca"/>).
/// </summary>
public sealed record OpcoesLeituraSerial
{
    /// <summary>
    /// Limite máximo de espera por dados em uma página de leitura. Alguns dispositivos enviam mais de um quadro no mesmo
    /// lote e precisam de tempo para entregar ao menos um quadro completo.
    /// </summary>
    public TimeSpan TempoMaximoLeitura { get; init; } = TimeSpan.FromSeconds(2);

    /// <summary>Tempo dado para a solicitação ser enviada e a balança começar a responder.</summary>
    public TimeSpan TempoEsperaResposta { get; init; } = TimeSpan.FromMilliseconds(150);

    /// <summary>Mínimo de silêncio aceito para considerar o stream parado.</summary>
    public TimeSpan IntervaloSilencio { get; init; } = TimeSpan.FromMilliseconds(50);

    /// <summary>Janela de silêncio usada na varredura de auto detecção (quanto tempo sem RX basta para uma tentativa).</summary>
    public TimeSpan JanelaAcumulacao { get; init; } = TimeSpan.FromSeconds(1);

    /// <summary>
    /// Quanto tempo, depois de enviar a solicitação, o aplicativo espera para ver se o leitor repete a resposta anterior.
    /// </summary>
    public TimeSpan TempoMinimoParaAceitarVazio { get; init; } = TimeSpan.FromMilliseconds(250);

    /// <summary>Limite de segurança de bytes por resposta. O final do quadro vem pelo protocolo, não por reposição.</summary>
    public int TamanhoMaximoResposta { get; init; } = 4096;

    /// <summary>Período com que a recepção em segundo plano verifica se chegaram bytes novos na porta.</summary>
    public TimeSpan IntervaloVerificacao { get; init; } = TimeSpan.FromMilliseconds(10);

    /// <summary>Valores de produção (os defaults dos campos).</summary>
    public static OpcoesLeituraSerial Padrao { get; } = new();
}
