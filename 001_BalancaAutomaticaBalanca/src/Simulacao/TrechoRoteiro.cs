namespace BalancaAutomatica.Balanca.Simulacao;

/// <summary>Um trecho de duração fixa do roteiro de um teste.</summary>
internal readonly record struct TrechoRoteiro(
    TimeSpan Duracao,
    decimal PesoKg,
    bool EmMovimento);
