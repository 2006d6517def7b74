/*
 * Holds the fixed list of supported protocols and looks them up by id, ignoring case, so
 * "TOLEDO-PRIX-3" finds the default.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using BalancaAutomatica.Balanca.Protocolos;

namespace BalancaAutomatica.Balanca;

/// <summary>Catálogo dos protocolos suportados.</summary>
public static class ProtocolosBalanca
{
    public const string IdPadrao = "toledo-prix-3";

    /// <summary>
    /// Every Id here must be unique ignoring case, because the lookup table below is built from
    /// this list.
    /// </summary>
    public static IReadOnlyList<IProtocoloBalanca> Todos { get; } =
    [
        new ProtocoloTextoSimples("elgin-dp15-plus", "Elgin DP15 Plus", Padroes.ValidacaoElginDp15Plus(), false),
        new ProtocoloTextoSimples("elgin-sa110", "Elgin SA 110", null, false),
        new ProtocoloTextoSimples("filizola-pluris-top-6", "Filizola Pluris Top 6", null, false),
        new ProtocoloFilizolaCs15(),
        new ProtocoloTextoSimples(IdPadrao, "Toledo Prix 3", Padroes.ValidacaoToledo(), false),
        new ProtocoloTextoSimples("toledo-prix-3-light", "Toledo Prix 3 Light", Padroes.ValidacaoToledo(), false),
        new ProtocoloTextoSimples("toledo-prix-3-fit", "Toledo Prix 3 Fit", Padroes.ValidacaoToledo(), false),
        new ProtocoloUpxWindC3(),
        new ProtocoloTextoSimples("upx-ea-32", "UPX EA-32", Padroes.ValidacaoToledo(), true),
        new ProtocoloUpxAcqua15(),
        new ProtocoloUranoUs20(),
        new ProtocoloUranoUs31(),
        new ProtocoloMagnaLpcr20(),
        new ProtocoloBalmakElco15B(),
    ];

    private static readonly Dictionary<string, IProtocoloBalanca> PorId =
        Todos.ToDictionary(p => p.Id, p => p, StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Unknown or null ids throw ArgumentException naming the id.
    /// </summary>
    public static IProtocoloBalanca Obter(string id)
        => TentarObter(id, out var p) ? p : throw new ArgumentException($"Protocolo de balança desconhecido: '{id}'.", nameof(id));

    public static bool TentarObter(string? id, [NotNullWhen(true)] out IProtocoloBalanca? protocolo)
    {
        protocolo = null;
        // A null id returns false without reaching the dictionary, which would throw on a null
        // key.
        return id is not null && PorId.TryGetValue(id, out protocolo);
    }
}
