namespace BalancaAutomatica.Impressao.Configuracao;

/// <summary>
/// - NomeImpressora: nome da impressora instalada
/// - ColunasFonteNormal: quantidade de colunas na fonte normal
/// - CortarPapelAoFinal: corta o papel após os documentos
/// - ImpressoraVirtual: quando true, não imprime físico
/// - PaginaCodigo: página de código usada no texto (padrão 860, Português)
/// </summary>
public sealed record ConfiguracaoImpressora(
    string   NomeImpressora,
    int      ColunasFonteNormal,
    bool     CortarPapelAoFinal,
    bool     ImpressoraVirtual,
    int      PaginaCodigo       = 860);
