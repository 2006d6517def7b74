using System.Text.Json;
using System.Text.Json.Serialization;
using Refit;

namespace BalancaAutomatica.Integracoes.Menew.Requisicoes;

/// <summary>
/// As chamadas JSON-RPC 2.0 da Menew: todas vão ao caminho raiz e o método no corpo diz a operação.
/// </summary>
internal static class RequisicoesMenew
{
    private const string VersaoJsonRpc = "2.0";
    public const string MetodoLogin = "login";
    public const string MetodoAdicionarProduto = "adicionarProduto";

    /// <summary>Configuração Refit (System.Text.Json) dos três clientes.</summary>
    public static RefitSettings CriarSettings()
        => new(new SystemTextJsonContentSerializer(
            new JsonSerializerOptions(JsonSerializerDefaults.Web) { TypeInfoResolver = RequisicoesMenewJsonContext.Default }));

    /// <summary>Login com login, senha e loja; a resposta traz o token como texto em result.</summary>
    public static RequisicaoMenew<ParametrosLogin, string> Login(CredenciaisMenew credenciais)
        => new(VersaoJsonRpc, MetodoLogin, new ParametrosLogin(credenciais.Login, credenciais.Senha, credenciais.Store), MetodoLogin);

    /// <summary>Adiciona um produto pesado à comanda; a resposta de sucesso traz result {"cod": "200"}.</summary>
    public static RequisicaoMenew<ParametrosAdicionarProduto, int> AdicionarProduto(
        string autorizacao,
        string store,
        int numeroComanda,
        int codigoProduto,
        decimal quantidade,
        decimal valorUnitario)
        => new(VersaoJsonRpc, MetodoAdicionarProduto,
            new ParametrosAdicionarProduto(autorizacao, store, numeroComanda, codigoProduto, quantidade, valorUnitario),
            numeroComanda);
}

[JsonSerializable(typeof(RequisicaoMenew<ParametrosLogin, string>))]
[JsonSerializable(typeof(RequisicaoMenew<ParametrosAdicionarProduto, int>))]
internal partial class RequisicoesMenewJsonContext : JsonSerializerContext;
