using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BalancaAutomatica.Integracoes.Menew.Respostas;

/// <summary>
/// Either field may be null; callers check result first and fall back to error for the reason.
/// </summary>
internal sealed class RespostaJsonRpcMenew
{
    /// <summary>
    /// Ao adicionar produto, em sucesso, o objeto <c>{"cod": "200"}</c>; na autenticação, o token
    /// como texto.
    /// </summary>
    [JsonPropertyName("result")]
    [JsonConverter(typeof(ConversorValorRespostaMenew))]
    public ValorRespostaMenew? Result { get; init; }

    /// <summary>
    /// Em erro, texto ou objeto com a descrição em <c>message</c> e o código em <c>cod</c>.
    /// </summary>
    [JsonPropertyName("error")]
    [JsonConverter(typeof(ConversorValorRespostaMenew))]
    public ValorRespostaMenew? Error { get; init; }
}

/// <summary>
/// Corpo de <c>result</c> e <c>error</c> na JSON-RPC da Menew: pode vir como objeto
/// (<c>"cod": "200"</c>) ou como texto. As duas formas precisam ler igual.
/// </summary>
internal sealed class ValorRespostaMenew
{
    /// <summary>
    /// Valor recebido como texto.
    /// </summary>
    public string? Texto { get; init; }

    /// <summary>Em <c>result</c>, o <c>cod</c> atribuído; em <c>error</c>, o código e a descrição.</summary>
    public ObjetoRespostaMenew? Objeto { get; init; }
}

internal static class RespostasMenew
{
    /// <summary>
    /// Caps how much of a long body (an HTML error page, say) goes into exception messages.
    /// </summary>
    private const int TamanhoMaximoMensagem = 500;

    /// <summary>
    /// Extrai o token do corpo recebido da Menew.
    /// </summary>
    public static string ExtrairToken(int status, string conteudo)
    {
        RespostaJsonRpcMenew? resposta = Analisar(conteudo);

        if (resposta is null)
        {
            throw new MenewException($"Erro ao autenticar no sistema Menew (HTTP {status}): resposta inválida. {Resumir(conteudo)}")
            {
                StatusHttp = status,
                Resposta = conteudo
            };
        }

        // An empty string counts as no token, so it is never cached or sent as authorisation.
        string? token = resposta.Result?.Texto;

        if (!string.IsNullOrEmpty(token))
            return token;

        string? motivo = MensagemErro(resposta);

        throw new MenewAutenticacaoException(motivo is null
            ? $"A Menew recusou a autenticação (HTTP {status}). {Resumir(conteudo)}"
            : $"A Menew recusou a autenticação: {motivo}")
        {
            StatusHttp = status,
            Resposta = conteudo
        };
    }

    /// <summary>
    /// Verifica se a Menew aceitou o produto: sucesso vem como <c>result.cod = 200</c>.
    /// </summary>
    public static bool ProdutoAdicionado(RespostaJsonRpcMenew? resposta) =>
        resposta?.Result?.Objeto?.Cod == 200;

    /// <summary>
    /// A mensagem de erro da chamada recusada, null quando a resposta não traz nenhuma.
    /// </summary>
    public static string? MensagemErro(RespostaJsonRpcMenew resposta)
    {
        ArgumentNullException.ThrowIfNull(resposta);

        // Order: error text, then error.message, then result.message, since some rejections report
        // under result.
        return resposta.Error switch
        {
            { Texto: { } texto } when !string.IsNullOrWhiteSpace(texto) => texto,
            { Objeto.Message: { } mensagem } => mensagem,
            _ => resposta.Result?.Objeto?.Message
        };
    }

    /// <summary>
    /// Trecho do corpo colocado na mensagem de erro, limitado a <see cref="TamanhoMaximoMensagem" /> caracteres.
    /// </summary>
    public static string Resumir(string conteudo)
    {
        // Empty or blank bodies get a fixed label so messages never end in a bare colon.
        if (string.IsNullOrWhiteSpace(conteudo))
        {
            return "(resposta vazia)";
        }

        conteudo = conteudo.Trim();

        // E.g. a 1,200-character body keeps its first 500 characters plus an ellipsis.
        return conteudo.Length > TamanhoMaximoMensagem
            ? $"{conteudo.AsSpan(0, TamanhoMaximoMensagem)}…"
            : conteudo;
    }

    /// <summary>
    /// Analisa o corpo JSON-RPC da resposta. <c>null</c> quando não for JSON.
    /// </summary>
    public static RespostaJsonRpcMenew? Analisar(string conteudo)
    {
        // Avoids a JsonException for an empty body, which happens on some HTTP errors.
        if (string.IsNullOrWhiteSpace(conteudo))
        {
            return null;
        }

        try
        {
            // Also returns null for the literal body "null".
            return JsonSerializer.Deserialize<RespostaJsonRpcMenew>(conteudo, OpcoesLeitura);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Shared instance, as System.Text.Json caches metadata per options object.
    /// </summary>
    private static readonly JsonSerializerOptions OpcoesLeitura = new(JsonSerializerDefaults.General);
}
