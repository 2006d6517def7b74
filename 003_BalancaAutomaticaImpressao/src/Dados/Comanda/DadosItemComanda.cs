namespace BalancaAutomatica.Impressao.Dados.Comanda;

/// <summary>
/// Produto que acompanha uma pesagem na comanda: descrição e valor unitário.
/// </summary>
public sealed record DadosItemComanda(string Descricao, decimal? ValorUnitario)
{
    /// <summary>
    /// Shared empty item: both the description and the unit price are null.
    /// </summary>
    public static DadosItemComanda Vazio { get; } = new(null, null);
}
