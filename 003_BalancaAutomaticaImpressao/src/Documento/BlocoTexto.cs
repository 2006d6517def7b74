namespace BalancaAutomatica.Impressao.Documento;

/// <summary>
/// Linhas de texto já prontas, no estilo (alinhamento/fonte) pedido.
/// </summary>
public sealed record BlocoTexto(IReadOnlyList<string> Linhas, EstiloTexto Estilo) : BlocoImpressao;
