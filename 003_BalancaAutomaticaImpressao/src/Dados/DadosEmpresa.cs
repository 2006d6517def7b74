namespace BalancaAutomatica.Impressao.Dados;

/// <summary>
/// A empresa impressa no cabeçalho das comandas e dos relatórios: nome, endereço e contato.
/// Todo campo começa vazio, para sair em branco quando não preenchido.
/// </summary>
public sealed class DadosEmpresa
{
    public string Nome     { get; set; } = "";
    public string Endereco { get; set; } = "";
    public string Bairro   { get; set; } = "";
    public string Cidade   { get; set; } = "";
    public string Estado   { get; set; } = "";
    public string Cep      { get; set; } = "";
    /// <summary>Telefone e celular numa só linha.</summary>
    public string Contato  { get; set; } = "";
}
