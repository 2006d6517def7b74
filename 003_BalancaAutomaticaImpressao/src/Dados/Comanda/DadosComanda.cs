namespace BalancaAutomatica.Impressao.Dados.Comanda;

/// <summary>
/// O que uma comanda imprime: a empresa, a pesagem, o preço aplicado, os produtos adicionais
/// e o rodapé descrito pela configuração da comanda.
/// </summary>
public sealed class DadosComanda
{
    public DadosEmpresa                Empresa            { get; set; } = new();
    public DadosPesagem                Pesagem            { get; set; } = new();
    public DadosPreco                  Preco              { get; set; } = new();
    public List<DadosProdutoAdicional> ProdutosAdicionais { get; set; } = new();
    /// <summary>Mensagem do rodapé; nula quando não configurada.</summary>
    public string?                     MensagemRodape     { get; set; }
    /// <summary>Frase do rodapé e seu autor; nula quando as frases estão desligadas.</summary>
    public string?                     Frase              { get; set; }
    public string?                     AutorFrase         { get; set; }
    /// <summary>Linhas em branco no fim da comanda.</summary>
    public int                         LinhasEmBranco     { get; set; }
    /// <summary>Valor do código de barras; nulo quando a comanda não o imprime.</summary>
    public string?                     CodigoBarras       { get; set; }
}
