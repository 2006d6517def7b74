/*
 * Describes one print part: a template, the data it renders, an optional logo, the barcode type
 * and the cut to make after it. PartesComanda builds the parts for one order from a main template
 * and optional complement templates, all sharing the same data, logo and barcode type.
 */
using BalancaAutomatica.Impressao.Documento;
using BalancaAutomatica.Impressao.Dados.Comanda;

namespace BalancaAutomatica.Impressao.Partes;

public sealed record ParteImpressao(
    string Template,
    object Dados,
    byte[]? Logo = null,
    TipoCodigoBarras TipoCodigoBarras = TipoCodigoBarras.Ean13,
    TipoCorte CorteAposParte = TipoCorte.Nenhum);

public static class PartesComanda
{
    public static IReadOnlyList<ParteImpressao> Montar(
        string templateComanda,
        DadosComanda dados,
        IEnumerable<string>? templatesComplementos = null,
        byte[]? logo = null,
        TipoCodigoBarras tipoCodigoBarras = TipoCodigoBarras.Ean13)
    {
        ArgumentNullException.ThrowIfNull(templateComanda);
        ArgumentNullException.ThrowIfNull(dados);

        List<string> templates = new() { templateComanda };
        templates.AddRange(templatesComplementos ?? Array.Empty<string>());

        // Every part but the last gets a partial cut; with two complements the cuts are Parcial,
        // Parcial, Nenhum, and with none the single part has no cut.
        return templates
            .Select((template, indice) => new ParteImpressao(
                Template: template,
                Dados: dados,
                Logo: logo,
                TipoCodigoBarras: tipoCodigoBarras,
                CorteAposParte: indice < templates.Count - 1
                    ? TipoCorte.Parcial
                    : TipoCorte.Nenhum))
            .ToList();
    }
}
