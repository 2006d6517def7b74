/*
 * Holds one issued weighing as plain settable values, which the daily and listing report classes
 * count, sum and average.
 */
using System;
using BalancaAutomatica.Impressao.Dados.Comanda;

namespace BalancaAutomatica.Impressao.Dados.Relatorios
{
    /// <summary>Um pesagem emitida, como listada em um relatório da venda.</summary>
    public sealed class DadosItemPesagem
    {
        public Int32 Numero { get; set; }
        public DateTime Data { get; set; }
        public String Descricao { get; set; }
        public ModalidadePesagem Modalidade { get; set; }
        public Decimal ValorUnitario { get; set; }
        public Decimal PesoAferido { get; set; }
        public Decimal Quantidade { get; set; }
        public Decimal Total { get; set; }
        /// <summary>
        /// Only weighings with this flag set are counted in QuantidadeAVontade and averaged in
        /// PesoMedioAVontade of the daily report.
        /// </summary>
        public Boolean AVontade { get; set; }
    }
}
