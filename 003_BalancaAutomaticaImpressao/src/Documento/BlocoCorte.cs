/*
 * Paper-cut block; its plain-text form is a centred, '='-filled line that says whether the cut is
 * partial or total.
 */
namespace BalancaAutomatica.Impressao.Documento;

public sealed record BlocoCorte(TipoCorte Tipo) : BlocoImpressao;
