using System;
using System.Collections.Generic;
using System.Linq;
using BalancaAutomatica.Impressao.Dados.Comanda;

namespace BalancaAutomatica.Impressao.Dados.Relatorios
{
    /// <summary>
    /// Dados do relatório "Venda por Preço": as vendas de um intervalo de datas, agrupadas
    /// por descrição, com os totais de rodapé como propriedades, como em
    /// <see cref="DadosRelatorioListagemPesagens"/>.
    /// </summary>
    public sealed class DadosRelatorioVendaPorPreco
    {
        public DadosEmpresa Empresa { get; set; } = new();
        public DateTime Inicio { get; set; }
        public DateTime Fim { get; set; }
        public DateTime DataImpressao { get; set; } = DateTime.Now;

        /// <summary>
        /// The footer totals add the stored row values on every read, so they match the rows only
        /// if each row's sums were filled consistently. An empty list gives zeros.
        /// </summary>
        public List<ItemRelatorioVendaPorPreco> Itens { get; set; } = new();

        /// <summary>Quantidade de comandas emitidas no intervalo, todos os itens.</summary>
        public Int32 NumeroComandas => Itens.Sum(i => i.NumeroComandas);

        /// <summary>Soma dos pesos aferidos de todos os itens.</summary>
        public Decimal PesoAferido => Itens.Sum(i => i.PesoAferido);

        /// <summary>Soma das quantidades de todos os itens.</summary>
        public Decimal Quantidade => Itens.Sum(i => i.Quantidade);

        /// <summary>Soma dos totais de todos os itens.</summary>
        public Decimal Total => Itens.Sum(i => i.Total);
    }

    /// <summary>Uma linha do agrupamento do relatório: a descrição e os números da linha.</summary>
    public sealed class ItemRelatorioVendaPorPreco
    {
        public String Descricao { get; set; }
        /// <summary>
        /// Set by the caller. No field of this row is derived from another, so NumeroComandas,
        /// PesoAferido, Quantidade and Total must be filled together.
        /// </summary>
        public Int32 NumeroComandas { get; set; }

        /// <summary>Soma dos pesos aferidos das vendas da linha.</summary>
        public Decimal PesoAferido { get; set; }

        /// <summary>Soma das quantidades das vendas da linha.</summary>
        public Decimal Quantidade { get; set; }

        /// <summary>Soma dos totais das vendas da linha.</summary>
        public Decimal Total { get; set; }
    }
}
