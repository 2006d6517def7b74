using System;

namespace BalancaAutomatica.Impressao.Dados
{
    /// <summary>
    /// Dados do template “teste de impressão”: confirma o papel e que a impressora
    /// selecionada recebe o comando (e, quando possível, qual é).
    /// </summary>
    public sealed class DadosTesteImpressao
    {
        /// <summary>Data e hora em que o teste foi emitido.</summary>
        public DateTime DataImpressao { get; set; } = DateTime.Now;

        /// <summary>
        /// Nome da impressora que vai imprimir, como o Windows o conhece, ou <c>null</c>
        /// quando não foi possível consultá-la.
        /// </summary>
        public String? NomeImpressora { get; set; }

        /// <summary>
        /// Quantas colunas uma linha da fonte normal comporta — informática útil para
        /// diagnosticar desalinhamentos de texto no papel.
        /// </summary>
        public Int32 ColunasFonteNormal { get; set; }
    }
}
