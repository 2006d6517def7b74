namespace BalancaAutomatica.Balanca;

/// <summary>
/// Um ciclo de solicitacao + leitura contra a balanca fisica.
/// </summary>
public interface IBalanca : IAsyncDisposable
{
    IProtocoloBalanca Protocolo { get; }

    Task<LeituraBalanca?> LerAsync(CancellationToken ct = default);

    Task<ResultadoTesteBalanca> TestarAsync(CancellationToken ct = default);
}

public interface IFabricaBalanca
{
    /// <summary>
    /// Protocol is chosen by its Id string; the virtual flag selects a scale without a serial port.
    /// </summary>
    IBalanca Criar(string idProtocolo, Serial.ConfiguracaoSerial configuracao, bool usarBalancaVirtual, bool logarLeiturasBrutas = false);
}

/// <summary>
/// Protocolo falado pela indicadora da balanca na porta serial.
/// </summary>
public interface IProtocoloBalanca
{
    /// <summary>
    /// Key matched by idProtocolo in IFabricaBalanca.Criar.
    /// </summary>
    string Id { get; }

    /// <summary>Nome legivel para relatorios, diagnostico e UI.</summary>
    string Nome { get; }

    /// <summary>
    /// Bytes enviados para solicitar um peso. Vazio para protocolos passivos,
    /// que nao enviam comando algum.
    /// </summary>
    ReadOnlyMemory<byte> ComandoSolicitacao { get; }

    /// <summary>
    /// Ignora leitura instavel depois do peso estabilizar.
    /// </summary>
    bool IgnorarInstavelAposEstabilizar { get; }

    /// <summary>
    /// Indica se uma resposta sem peso e aceita pelo protocolo.
    /// </summary>
    bool AceitaRespostaVazia { get; }

    /// <summary>
    /// Tenta transformar a resposta bruta em uma <see cref="LeituraBalanca"/>.
    /// Retorna <c>false</c> (nao lanca) quando a resposta nao forma uma leitura
    /// valida - quem chama decide o que fazer.
    /// </summary>
    bool TentarInterpretar(
        string? resposta,
        [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out LeituraBalanca? leitura);
}
