namespace BalancaAutomatica.Balanca;

/// <summary>Uma leitura de peso atual informada pela balança.</summary>
public sealed record LeituraBalanca(
    decimal PesoBrutoKg,
    bool Instavel,
    bool Negativo,
    string TextoBruto)
{
    /// <summary>
    /// Uma leitura instável com peso 0,000 kg não pode ser tratada como prato vazio.
    /// <see cref="Sobrecarga"/> também torna o peso desconhecido.
    /// </summary>
    public bool PesoDesconhecido => Sobrecarga || (Instavel && PesoBrutoKg == 0m);

    /// <summary>Sobrecarga informada pela balança.</summary>
    public bool Sobrecarga { get; init; }
}
