using System;
using System.Collections.Generic;
using System.Linq;
using BalancaAutomatica.Impressao.Dados.Comanda;

namespace BalancaAutomatica.Impressao.Dados.Relatorios
{
    /// <summary>
    /// Dados do relatório "Relatório Diário": totais de um dia de venda e a lista
    /// das pesagens emitidas, com os indicadores derivados — todos como propriedades,
    /// puro cálculo local, sem consultar o sistema gerenciador de onde vieram os dados.
    /// </summary>
    public sealed class DadosRelatorioDiario
    {
        public DadosEmpresa Empresa { get; set; } = new();
        public DateTime Data { get; set; }
        public DateTime DataImpressao { get; set; } = DateTime.Now;

        /// <summary>
        /// Every indicator below is recomputed from this list on each read. With an empty list,
        /// counts and sums are zero, and the averages, lightest and heaviest plate are also zero
        /// through DefaultIfEmpty instead of throwing. Example: plates of 0.400 and 0.600 give
        /// PratoMedio 0.500, PratoMaisLeve 0.400 and PratoMaisPesado 0.600. PrecoMedio is a plain
        /// average of ValorUnitario per comanda, not weighted by weight.
        /// </summary>
        public List<DadosItemPesagem> Pesagens { get; set; } = new();

        /// <summary>Quantidade de comandas emitidas no dia.</summary>
        public Int32 ComandasEmitidas => Pesagens.Count;

        /// <summary>Soma dos pesos aferidos.</summary>
        public Decimal PesoTotal => Pesagens.Sum(p => p.PesoAferido);

        /// <summary>Soma dos totais.</summary>
        public Decimal Faturamento => Pesagens.Sum(p => p.Total);

        /// <summary>Quantidade de comandas emitidas no plano pagamento à vontade do cliente.</summary>
        public Int32 QuantidadeAVontade => Pesagens.Count(p => p.AVontade);

        /// <summary>Média dos pesos aferidos só das comandas à vontade do cliente.</summary>
        public Decimal PesoMedioAVontade => Media(Pesagens.Where(p => p.AVontade).Select(p => p.PesoAferido));

        /// <summary>Ticket médio: total médio por comanda.</summary>
        public Decimal TicketMedio => Media(Pesagens.Select(p => p.Total));

        /// <summary>Peso aferido médio por comanda.</summary>
        public Decimal PratoMedio => Media(Pesagens.Select(p => p.PesoAferido));

        /// <summary>Valor unitário médio por comanda.</summary>
        public Decimal PrecoMedio => Media(Pesagens.Select(p => p.ValorUnitario));

        /// <summary>Menor peso aferido entre as comandas do dia; zero sem comandas.</summary>
        public Decimal PratoMaisLeve => Pesagens.Select(p => p.PesoAferido).DefaultIfEmpty(0m).Min();

        /// <summary>Maior peso aferido entre as comandas do dia; zero sem comandas.</summary>
        public Decimal PratoMaisPesado => Pesagens.Select(p => p.PesoAferido).DefaultIfEmpty(0m).Max();

        // Média dos valores; zero quando não há valores.
        private static Decimal Media(IEnumerable<Decimal> valores) =>
            valores.DefaultIfEmpty(0m).Average();
    }
}
