using System;

namespace BalancaAutomatica.Impressao.Documento
{
    /// <summary>
    /// Estilo de formatação de uma linha de texto na comanda.
    /// </summary>
    public sealed record EstiloTexto(
        Boolean Negrito = false,
        Boolean Italico = false,
        Boolean Sublinhado = false,
        TamanhoFonte Tamanho = TamanhoFonte.Normal,
        Alinhamento Alinhamento = Alinhamento.Esquerda)
    {
        /// <summary>Estilo sem formatação: alinhado à esquerda, sem negrito.</summary>
        public static EstiloTexto Padrao { get; } = new();
    }
}
