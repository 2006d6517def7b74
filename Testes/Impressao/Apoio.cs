/*
 * Test fixture for the printing module. It owns a temporary folder and builds service providers
 * through AddImpressao, with the virtual printer pointed inside that folder. It also supplies a
 * fully populated sample comanda. Tests call Servicos for a provider, optionally adjusting the
 * options, and Dispose removes the folder together with what the virtual printer wrote there.
 */
using BalancaAutomatica.Impressao;
using BalancaAutomatica.Impressao.Configuracao;
using BalancaAutomatica.Impressao.Dados;
using BalancaAutomatica.Impressao.Dados.Comanda;
using Microsoft.Extensions.DependencyInjection;

namespace BalancaAutomatica.Testes.Impressao;

/// <summary>O módulo de impressão como um programa o junta, com a impressora virtual numa pasta temporária.</summary>
public sealed class Apoio : IDisposable
{
    public string Pasta { get; } = Directory.CreateTempSubdirectory("balanca-impressao-").FullName;

    public ServiceProvider Servicos(Action<OpcoesImpressao>? configurar = null) => new ServiceCollection()
        .AddImpressao(o =>
        {
            o.DiretorioImpressoraVirtual = Path.Combine(Pasta, "virtual");
            // The caller's adjustments run after the folder is set, so they can override it.
            configurar?.Invoke(o);
        })
        .BuildServiceProvider();

    /// <summary>
    /// Sample data with every section filled. The total 18.03 is 39.90 × 0.452 = 18.0348 cut to
    /// cents, and the second product has no price.
    /// </summary>
    public static DadosComanda Comanda() => new()
    {
        Empresa = new DadosEmpresa { Nome = "Restaurante Sabor", Endereco = "Rua das Flores, 10", Cidade = "São Paulo", Estado = "SP", Contato = "(11) 5555-0000" },
        Pesagem = new DadosPesagem
        {
            Numero = 57, Codigo = 11, Data = new DateTime(2026, 10, 7, 12, 30, 0), Descricao = "Refeição",
            ValorUnitario = 39.90m, PesoAferido = 0.452m, Quantidade = 0.452m, Total = 18.03m,
        },
        Preco = new DadosPreco { Titulo = "Refeição", Padrao = true, ValorVigente = 39.90m, ValorAVontade = 59.90m },
        ProdutosAdicionais = [new() { Ordem = 1, Descricao = "Refrigerantes", ValorUnitario = 6.5m }, new() { Ordem = 2, Descricao = "Sucos" }],
        MensagemRodape = "Volte sempre!",
        Frase = "Tudo vale a pena se a alma não é pequena.",
        AutorFrase = "Fernando Pessoa",
        LinhasEmBranco = 2,
        CodigoBarras = "200005700452",
    };

    /// <summary>
    /// Removes the folder recursively, including the virtual printer's subfolder.
    /// </summary>
    public void Dispose() => Directory.Delete(Pasta, recursive: true);
}
