namespace BalancaAutomatica.Balanca.Serial;

/// <summary>
/// Fronteira sincrona minima da porta serial.
/// </summary>
internal interface IPortaSerial : IDisposable
{
    bool EstaAberta { get; }

    /// <summary>
    /// Lets callers check for data before a blocking Ler.
    /// </summary>
    int BytesDisponiveis { get; }

    void Abrir();

    /// <summary>
    /// Le sincronicamente ate <paramref name="quantidade"/> bytes, retornando quantos
    /// foram efetivamente lidos.
    /// </summary>
    int Ler(byte[] buffer, int offset, int quantidade);

    void Escrever(ReadOnlySpan<byte> dados);

    /// <summary>
    /// Drops unread input so stale bytes are not parsed as the next response.
    /// </summary>
    void DescartarEntrada();
}
