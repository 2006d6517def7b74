using System;
using System.Collections.Generic;
using System.Linq;
using BalancaAutomatica.Impressao.Dados.Comanda;

namespace BalancaAutomatica.Impressao.Dados.Relatorios
{
    /// <summary>
    /// Dados do relatório "Listagem das Pesagens": as comandas de um intervalo de
    /// datas, com os totais de rodapé como propriedades, como em
    /// <see cref="DadosRelatorioDiario"/>.
    /// </summary>
    public sealed class DadosRelatorioListagemPesagens
    {
        public DadosEmpresa Empresa { get; set; } = new();
        public DateTime Inicio { get; set; }
        public DateTime Fim { get; set; }
        public DateTime DataImpressao { get; set; } = DateTime.Now;

        /// <summary>
        /// The footer totals re-sum this list on every read, and an empty list gives zero comandas,
        /// weight and revenue.
        /// </summary>
        public List<DadosItemPesagem> Itens { get; set; } = new();

        /// <summary>Quantidade de comandas emitidas no intervalo.</summary>
        public Int32 QuantidadeComandasEmitidas => Itens.Count;

        /// <summary>Soma dos pesos aferidos.</summary>
        public Decimal PesoTotalAferido => Itens.Sum(i => i.PesoAferido);

        /// <summary>Soma dos totais.</summary>
        public Decimal FaturamentoTotal => Itens.Sum(i => i.Total);
    }
}
