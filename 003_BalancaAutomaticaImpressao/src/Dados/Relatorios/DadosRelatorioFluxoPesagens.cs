using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BalancaAutomatica.Impressao.Dados.Comanda;

namespace BalancaAutomatica.Impressao.Dados.Relatorios
{
    /// <summary>
    /// Dados do relatório "Fluxo de Pesagens": as comandas de um intervalo de datas,
    /// agrupadas por horário do dia e por dia da semana, para mostrar os momentos em
    /// que os clientes mais procuram o restaurante. Os indicadores derivados — média
    /// de comandas por dia, peso e faturamento médios — são propriedades, como em
    /// <see cref="DadosRelatorioDiario"/>.
    /// </summary>
    public sealed class DadosRelatorioFluxoPesagens
    {
        public DadosEmpresa Empresa { get; set; } = new();

        /// <summary>Início do intervalo final do relatório.</summary>
        public DateTime Inicio { get; set; }

        /// <summary>Fim do intervalo do relatório.</summary>
        public DateTime Fim { get; set; }

        public DateTime DataImpressao { get; set; } = DateTime.Now;

        /// <summary>
        /// Itens do relatório: linhas de horário e de dia da semana.
        /// </summary>
        public List<ItemRelatorioFluxoPesagens> Itens { get; set; } = new();

        /// <summary>Soma das quantidades médias de comandas de todos os itens.</summary>
        public Decimal MediaComandasTotal => Itens.Sum(i => i.QuantidadeMediaComandasEmitidas);

        /// <summary>Peso aferido médio por comanda de todos os itens.</summary>
        public Decimal PesoMedioComandasTotal =>
            Dividir(Itens.Sum(i => i.PesoTotalAferido), Itens.Sum(i => i.QuantidadeComandasEmitidas));

        /// <summary>Faturamento médio por comanda de todos os itens.</summary>
        public Decimal FaturamentoMedioComandasTotal =>
            Dividir(Itens.Sum(i => i.FaturamentoTotal), Itens.Sum(i => i.QuantidadeComandasEmitidas));

        /// <summary>
        /// Shared by both classes. A zero divisor yields zero instead of throwing, so rows with no
        /// days or no comandas print zeros. MediaComandasTotal adds the per-day averages of every
        /// row, hour rows and weekday rows alike, while the two overall averages divide summed
        /// totals by summed comandas.
        /// </summary>
        internal static Decimal Dividir(Decimal valor, Int32 divisor) =>
            divisor == 0 ? Decimal.Zero : valor / divisor;
    }

    /// <summary>Uma linha do relatório: o horário (ou o dia da semana) e os números da linha.</summary>
    public sealed class ItemRelatorioFluxoPesagens
    {
        /// <summary>O que cabe na coluna do cabeçalho, por exemplo <c>HH:00</c> ou <c>Segunda</c>.</summary>
        public String Titulo { get; set; }

        /// <summary>
        /// <c>true</c> nas linhas de horário; <c>false</c> nas de dia da semana.
        /// </summary>
        public Boolean PorHora { get; set; }

        /// <summary>Quantidade de dias do intervalo final do relatório em que este horário (ou dia da semana) ocorreu.</summary>
        public Int32 QuantidadeDiasAvaliados { get; set; }

        /// <summary>
        /// Per-day averages divide by QuantidadeDiasAvaliados, and per-comanda averages divide by
        /// this count. Example: 12 comandas and 6.0 kg over 3 days give 4 comandas and 2.0 kg per
        /// day, and 0.5 kg per comanda.
        /// </summary>
        public Int32 QuantidadeComandasEmitidas { get; set; }
        public Decimal PesoTotalAferido { get; set; }
        public Decimal FaturamentoTotal { get; set; }

        /// <summary>Quantidade média de comandas emitidas: o total do intervalo dividido pela quantidade de dias avaliados.</summary>
        public Decimal QuantidadeMediaComandasEmitidas =>
            DadosRelatorioFluxoPesagens.Dividir(QuantidadeComandasEmitidas, QuantidadeDiasAvaliados);

        /// <summary>Peso aferido médio ao dia: o total do intervalo dividido pela quantidade de dias avaliados.</summary>
        public Decimal PesoMedioAferido =>
            DadosRelatorioFluxoPesagens.Dividir(PesoTotalAferido, QuantidadeDiasAvaliados);

        /// <summary>Faturamento médio ao dia: o total do intervalo dividido pela quantidade de dias avaliados.</summary>
        public Decimal FaturamentoMedio =>
            DadosRelatorioFluxoPesagens.Dividir(FaturamentoTotal, QuantidadeDiasAvaliados);

        /// <summary>Peso aferido médio por comanda do intervalo: o total do intervalo dividido pela quantidade de comandas emitidas.</summary>
        public Decimal PesoMedioAferidoPorComanda =>
            DadosRelatorioFluxoPesagens.Dividir(PesoTotalAferido, QuantidadeComandasEmitidas);

        /// <summary>Faturamento médio por comanda do intervalo: o total do intervalo dividido pela quantidade de comandas emitidas.</summary>
        public Decimal FaturamentoMedioPorComanda =>
            DadosRelatorioFluxoPesagens.Dividir(FaturamentoTotal, QuantidadeComandasEmitidas);

        /// <summary>Uma linha de hora, no formato <c>HH:00</c>.</summary>
        public static ItemRelatorioFluxoPesagens DaHora(Int32 hora) => new()
        {
            Titulo = $"{hora:00}:00",
            PorHora = true,
        };

        /// <summary>Uma linha de dia da semana, com o nome por extenso em português e inicial maiúscula.</summary>
        public static ItemRelatorioFluxoPesagens DoDiaDaSemana(DayOfWeek dia)
        {
            // The name always comes from the pt-BR culture, whatever the current culture is, and
            // it must be non-empty for the nome[0] below.
            var nome = CultureInfo.GetCultureInfo("pt-BR").DateTimeFormat.GetDayName(dia);

            // Only the first letter is uppercased. PorHora is left false, which marks this as a
            // weekday row.
            return new()
            {
                Titulo = char.ToUpperInvariant(nome[0]) + nome[1..],
            };
        }
    }
}
