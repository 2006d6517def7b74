using BalancaAutomatica.Core.Modulos.Frases.Entidades;

namespace BalancaAutomatica.Core.Modulos.Empresas.Entidades;

/// <summary>
/// A empresa do cliente: o cabeçalho da comanda e o contato do rodapé. O sistema tem
/// uma só — um registro único do banco.
/// </summary>
public sealed class Empresa
{
    // UUID v7.
    public Guid Id { get; set; } = Guid.CreateVersion7();

    /// <summary>
    /// Every field defaults to "", so an unfilled field prints as blank and is not null.
    /// </summary>
    public string Nome { get; set; } = "";
    public string Endereco { get; set; } = "";
    public string EnderecoNumero { get; set; } = "";
    public string Bairro { get; set; } = "";
    public string Cidade { get; set; } = "";
    public string Estado { get; set; } = "";
    public string Cep { get; set; } = "";
    public string Telefone { get; set; } = "";
    public string Celular { get; set; } = "";
    public string Email { get; set; } = "";
    public string Site { get; set; } = "";

    /// <summary>
    /// Logo da comanda, impresso no cabeçalho. Null = o bloco começa direto no nome da empresa.
    /// Guardado aqui, no banco, para entrar no backup — nunca referenciado por caminho.
    /// </summary>
    public byte[]? LogoComanda { get; set; }

    /// <summary>Uma única string de contato (telefone/celular).</summary>
    public string Contato => string.Join(" / ",
        new[] { Telefone, Celular }.Where(c => !string.IsNullOrWhiteSpace(c)));
}
