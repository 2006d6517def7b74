namespace BalancaAutomatica.Impressao.Documento;

/// <summary>Uma linha em branco de <paramref name="Tamanho"/>.</summary>
public sealed record BlocoLinhaEmBranco(TamanhoFonte Tamanho = TamanhoFonte.Normal) : BlocoImpressao;
