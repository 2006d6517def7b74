namespace BalancaAutomatica.Impressao.Documento;

/// <summary>
/// Um trecho de um <see cref="DocumentoImpressao"/>.
/// </summary>
public abstract record BlocoImpressao;
