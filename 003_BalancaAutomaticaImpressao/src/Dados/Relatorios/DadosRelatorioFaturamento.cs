using System;
using System.Collections.Generic;
using System.Linq;
using BalancaAutomatica.Impressao.Dados.Comanda;

namespace BalancaAutomatica.Impressao.Dados.Relatorios
{
    /// <summary>
    /// Dados do relatório "Faturamento": as comandas de um intervalo de datas, agrupadas
    /// pelo que o cabeçalho mostra como primeira coluna. Os totais e médias da seção
    /// são propriedades, como em <see cref="DadosRelatorioDiario"/>.
    /// </summary>
    public sealed class DadosRelatorioFaturamento
    {
        /// <summary>
        /// The section totals re-sum the rows on every read, and an empty Itens list gives zeros.
        /// They add the stored row values, so they stay consistent only if each row's numbers are.
        /// </summary>
        public DadosEmpresa Empresa { get; set; } = new();
        public String TipoAgrupamento { get; set; }
        public DateTime Inicio { get; set; }
        public DateTime Fim { get; set; }
        public DateTime DataImpressao { get; set; } = DateTime.Now;

        /// <summary>Itens do agrupamento.</summary>
        public List<ItemRelatorioFaturamento> Itens { get; set; } = new();

        /// <summary>Quantidade de comandas emitidas, todos os itens.</summary>
        public Int32 QuantidadeComandasEmitidas =>
            Itens.Sum(i => i.QuantidadeComandasEmitidas);

        /// <summary>Soma dos pesos aferidos de todos os itens.</summary>
        public Decimal PesoTotalAferido => Itens.Sum(i => i.PesoTotalAferido);

        /// <summary>Soma dos faturamentos de todos os itens.</summary>
        public Decimal FaturamentoTotal => Itens.Sum(i => i.FaturamentoTotal);
    }

    /// <summary>Uma linha do agrupamento: a coluna do cabeçalho e os números da linha.</summary>
    public sealed class ItemRelatorioFaturamento
    {
        /// <summary>O que cabe na coluna do cabeçalho, já formatado.</summary>
        public String Periodo { get; set; }
        /// <summary>
        /// The row averages divide the stored totals by this count, and a count of zero returns
        /// zero instead of throwing DivideByZeroException. Example: 10 comandas, 5.0 kg and 250.00
        /// give 0.5 kg and 25.00 per comanda.
        /// </summary>
        public Int32 QuantidadeComandasEmitidas { get; set; }
        public Decimal PesoTotalAferido { get; set; }
        public Decimal FaturamentoTotal { get; set; }

        /// <summary>Peso aferido médio por comanda desta linha; zero sem comandas.</summary>
        public Decimal PesoMedioAferido => QuantidadeComandasEmitidas == 0
            ? 0m
            : PesoTotalAferido / QuantidadeComandasEmitidas;

        /// <summary>Faturamento médio por comanda desta linha; zero sem comandas.</summary>
        public Decimal FaturamentoMedio => QuantidadeComandasEmitidas == 0
            ? 0m
            : FaturamentoTotal / QuantidadeComandasEmitidas;
    }
}
