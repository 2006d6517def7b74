using System;
using System.Collections.Generic;
using BalancaAutomatica.Impressao.Documento;

namespace BalancaAutomatica.Impressao.Dados.Relatorios
{
    /// <summary>
    /// Dados do folheto "Lista de preços", colado ao teclado da balança. Itens sem
    /// valor (<c>Valor = 0</c>) ficam em branco, para preencher na hora; a comanda
    /// em branco, quando incluída, é a primeira linha e não faz parte de <see cref="Itens"/>.
    /// </summary>
    public sealed class DadosListaPrecos
    {
        public DateTime DataImpressao { get; set; } = DateTime.Now;
        /// <summary>
        /// Holds only the real price rows. Linhas adds the blank comanda in front when
        /// IncluirComandaEmBranco is on, so adding it here too would print it twice.
        /// </summary>
        public List<ItemListaPrecos> Itens { get; set; } = new();

        /// <summary>
        /// Inclui a comanda em branco como primeira linha (tecla Número 0). Ligado por
        /// padrão.
        /// </summary>
        public Boolean IncluirComandaEmBranco { get; set; } = true;

        /// <summary>Linhas do folheto, comanda em branco no início.</summary>
        public IReadOnlyList<ItemListaPrecos> Linhas => (IncluirComandaEmBranco
            ? [ItemListaPrecos.ComandaEmBranco, .. Itens]
            : Itens);
    }

    /// <summary>Uma linha do folheto "Lista de preços": tecla, item e preço.</summary>
    public sealed class ItemListaPrecos
    {
        /// <summary>
        /// May be null. ComandaEmBranco returns a new instance on every read, so changing one copy
        /// never affects the next leaflet.
        /// </summary>
        public String? TeclaAtalho { get; set; }
        public String Titulo { get; set; }

        /// <summary>Valor do item; zero (ou negativo) significa "preencher na hora".</summary>
        public Decimal Valor { get; set; }

        /// <summary><c>true</c> quando há valor a imprimir; caso contrário uma linha em
        /// branco no lugar do preço.</summary>
        public Boolean PossuiValor => Valor > 0m;

        /// <summary>A comanda em branco, primeira linha do folheto.</summary>
        public static ItemListaPrecos ComandaEmBranco => new()
        {
            TeclaAtalho = "Número 0",
            Titulo = "Comanda em branco",
        };
    }
}
