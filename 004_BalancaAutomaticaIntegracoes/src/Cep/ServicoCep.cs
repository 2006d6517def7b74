using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace BalancaAutomatica.Integracoes.Cep;

/// <summary>
/// Contrato da API pública do ViaCEP (versão <c>ws</c>).
/// Documentação: <see href="https://viacep.com.br/"/>.
/// </summary>
public interface IApiViaCep
{
    /// <summary>Consulta um CEP de 8 dígitos e retorna o JSON bruto.</summary>
    [Get("/ws/{cep}/json/")]
    Task<HttpResponseMessage> ConsultarAsync(string cep, CancellationToken cancellationToken = default);
}

/// <summary>Resultado de uma consulta de CEP.</summary>
/// <param name="Cep">CEP consultado (somente dígitos).</param>
/// <param name="Endereco">Logradouro, quando disponível.</param>
/// <param name="Bairro">Bairro, quando disponível.</param>
/// <param name="Cidade">Cidade (localidade).</param>
/// <param name="Estado">Sigla da UF.</param>
/// <param name="JsonOriginal">JSON original retornado pelo ViaCEP.</param>
public record RespostaCep(string Cep, string? Endereco, string? Bairro, string Cidade, string Estado, string JsonOriginal);

/// <summary>Consulta de CEPs via ViaCEP, com cache em memória por processo.</summary>
public interface IServicoCep
{
    /// <summary>Retorna <c>null</c> quando o CEP não existe, é inválido ou o ViaCEP está indisponível.</summary>
    Task<RespostaCep?> ConsultarCepAsync(string cep);
}

/// <summary>Implementação de <see cref="IServicoCep"/> que cacheia por instância e deduplica consultas concorrentes.</summary>
public class ServicoCep(IApiViaCep apiViaCep) : IServicoCep
{
    private const int TamanhoCep = 8;

    /// <summary>
    /// Only successful lookups are stored; null results are never cached, so an unknown or failed
    /// CEP is queried again on the next call.
    /// </summary>
    private readonly ConcurrentDictionary<string, RespostaCep> _cache = new();
    /// <summary>
    /// Concurrent callers for the same CEP share one in-flight lookup.
    /// </summary>
    private readonly ConcurrentDictionary<string, Task<RespostaCep?>> _pendentes = new();

    /// <inheritdoc />
    public async Task<RespostaCep?> ConsultarCepAsync(string cep)
    {
        if (string.IsNullOrWhiteSpace(cep)) return null;

        var cepNormalizado = ApenasDigitos(cep);
        // ApenasDigitos keeps at most nine digits, so "12345-678" becomes "12345678" and passes,
        // while any input with nine or more digits is rejected rather than truncated.
        if (cepNormalizado.Length != TamanhoCep) return null;

        if (_cache.TryGetValue(cepNormalizado, out var cacheada)) return cacheada;

        // GetOrAdd may run the factory more than once under contention, but all callers await the
        // single stored task.
        var tarefa = _pendentes.GetOrAdd(cepNormalizado, _ => BuscarAsync(cepNormalizado));
        try
        {
            return await tarefa.ConfigureAwait(false);
        }
        finally
        {
            // The first caller to finish removes the entry; later calls then hit the cache or
            // start a new lookup.
            _pendentes.TryRemove(cepNormalizado, out _);
        }
    }

    private async Task<RespostaCep?> BuscarAsync(string cepNormalizado)
    {
        try
        {
            using var resp = await apiViaCep.ConsultarAsync(cepNormalizado).ConfigureAwait(false);
            // 403 ends the lookup; any other status goes on to parsing, and a body that is not the
            // expected JSON throws into the catch below.
            if (resp.StatusCode == HttpStatusCode.Forbidden) return null;

            var json = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
            var corpo = JsonSerializer.Deserialize(json, CepJsonContext.Default.ViaCepDto);
            if (corpo is null || corpo.Erro) return null;

            var resultado = new RespostaCep(cepNormalizado, corpo.Logradouro, corpo.Bairro, corpo.Localidade, corpo.Uf, json);

            _cache[cepNormalizado] = resultado;
            return resultado;
        }
        catch
        {
            return null;
        }
    }

    private static string ApenasDigitos(string s)
    {
        if (string.IsNullOrEmpty(s)) return string.Empty;
        Span<char> buf = stackalloc char[TamanhoCep + 1];
        var pos = 0;
        for (var i = 0; i < s.Length && pos < buf.Length; i++)
        {
            var c = s[i];
            if (char.IsDigit(c)) buf[pos++] = c;
        }
        return new string(buf[..pos]);
    }
}

/// <summary>Forma da resposta JSON do ViaCEP (formato <c>ws</c>).</summary>
internal sealed class ViaCepDto
{
    [JsonPropertyName("erro")]
    public bool Erro { get; set; }

    [JsonPropertyName("cep")]
    public string? Cep { get; set; }

    [JsonPropertyName("logradouro")]
    public string? Logradouro { get; set; }

    [JsonPropertyName("bairro")]
    public string? Bairro { get; set; }

    /// <summary>
    /// Defaults to empty so Cidade and Estado are not null when the field is absent from the JSON.
    /// </summary>
    [JsonPropertyName("localidade")]
    public string Localidade { get; set; } = string.Empty;

    [JsonPropertyName("uf")]
    public string Uf { get; set; } = string.Empty;
}

[JsonSerializable(typeof(ViaCepDto))]
internal partial class CepJsonContext : JsonSerializerContext;
