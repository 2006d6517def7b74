namespace BalancaAutomatica.Balanca.Simulacao;

/// <summary>
/// Tipo de falha que o simulador pode injetar na resposta.
/// </summary>
internal enum FalhaResposta
{
    /// <summary>Resposta enviada integralmente, sem corromper.</summary>
    Nenhuma,

    /// <summary>Nada chega - como se o fio estivesse cortado ou a indicadora desligada.</summary>
    SemResposta,

    /// <summary>Resposta cortada na metade, sem terminador.</summary>
    Cortada,

    /// <summary>Um byte da resposta e corrompido.</summary>
    ByteCorrompido,

    /// <summary>Um digito do peso e trocado por outro qualquer - corrompe o valor final.</summary>
    DigitoTrocado,

    /// <summary>Ruido aleatorio antes da resposta real.</summary>
    Lixo,

    /// <summary>A mesma linha e enviada duas vezes em sequencia.</summary>
    Duplicada,

    /// <summary>A resposta real chega com atraso.</summary>
    Atrasada,

    /// <summary>Meia resposta chega, pausa, depois a outra metade.</summary>
    PausaNoMeio,

    /// <summary>Peso reportado e zero.</summary>
    PesoZero,
}
