using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using BalancaAutomatica.Impressao.Documento;
using BalancaAutomatica.Impressao.Excecoes;

namespace BalancaAutomatica.Impressao.ImpressoraVirtual;

/// <summary>
/// Serialização dos blocos do documento para a impressora virtual.
/// </summary>
public static class SerializadorDocumentos
{
    /// <summary>
    /// Desserializar accepts only this exact value. Raising it makes every file written with the
    /// old number unreadable until an upgrade path exists.
    /// </summary>
    public const int VersaoAtual = 1;

    // Propriedades em camelCase; o discriminador não colide com nome de propriedade
    // em nenhum dos tipos de bloco.
    private static readonly JsonSerializerOptions Opcoes = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        Converters = { new JsonStringEnumConverter() },
        TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { ConfigurarBlocos } },
    };

    public static string Serializar(IReadOnlyList<DocumentoImpressao> documentos)
    {
        ArgumentNullException.ThrowIfNull(documentos);
        // The list is wrapped with the version so that a reader can reject files it does not
        // understand.
        return JsonSerializer.Serialize(new ArquivoDocumentos(VersaoAtual, documentos), Opcoes);
    }

    public static IReadOnlyList<DocumentoImpressao> Desserializar(string json)
    {
        ArquivoDocumentos? arquivo;
        try
        {
            // Any parse failure, including an unknown "$bloco" value, surfaces as ExcecaoImpressao
            // and is never thrown as a raw JsonException.
            arquivo = JsonSerializer.Deserialize<ArquivoDocumentos>(json, Opcoes);
        }
        catch (Exception ex) when (ex is not OutOfMemoryException)
        {
            // The original exception is kept as the inner exception for diagnosis.
            throw new ExcecaoImpressao("Arquivo de impressão inválido.", ex);
        }

        // Versão só existe para decidir o que fazer depois; hoje não há upgrade a aplicar.
        // Documento null ou lista de blocos null seriam objetos inválidos —
        // um payload corrompido virava NullReferenceException na UI, não ExcecaoImpressao.
        if (arquivo is null || arquivo.Versao != VersaoAtual || arquivo.Documentos is null ||
            arquivo.Documentos.Any(d => d?.Blocos is null))
        {
            throw new ExcecaoImpressao("Arquivo de impressão inválido ou de versão desconhecida.");
        }

        // Individual blocks inside each list are not checked here.
        return arquivo.Documentos;
    }

    // Tipos derivados e discriminador só no contrato base; um tipo de bloco fora desta
    // lista falha na serialização.
    private static void ConfigurarBlocos(JsonTypeInfo info)
    {
        // The modifier runs for every type the resolver meets. Only the base block contract gets
        // the polymorphism settings, and every other type is left untouched.
        if (info.Type != typeof(BlocoImpressao))
        {
            return;
        }
        info.PolymorphismOptions = new JsonPolymorphismOptions
        {
            TypeDiscriminatorPropertyName = "$bloco",
            UnknownDerivedTypeHandling = JsonUnknownDerivedTypeHandling.FailSerialization,
            DerivedTypes =
            {
                new JsonDerivedType(typeof(BlocoTexto), "texto"),
                new JsonDerivedType(typeof(BlocoLinhaEmBranco), "linhaEmBranco"),
                new JsonDerivedType(typeof(BlocoSeparador), "separador"),
                new JsonDerivedType(typeof(BlocoLogo), "logo"),
                new JsonDerivedType(typeof(BlocoCodigoBarras), "codigoBarras"),
                new JsonDerivedType(typeof(BlocoCorte), "corte"),
            },
        };
    }
}
