namespace BalancaAutomatica.Impressao.Documento;

/// <summary>Filete de uma linha, repetindo <paramref name="Caractere"/> em <paramref name="Colunas"/> colunas.</summary>
public sealed record BlocoSeparador(char Caractere, int Colunas, EstiloTexto Estilo) : BlocoImpressao;
