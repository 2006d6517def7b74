using BalancaAutomatica.Core.Dados;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace BalancaAutomatica.Core.Dados.Migrations
{
    /// <inheritdoc />
    public partial class Inicial : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back removes all of these tables along with their rows, so nothing stored in
            // them survives the reversal.
            migrationBuilder.DropTable(
                name: "Ativacoes");

            migrationBuilder.DropTable(
                name: "ComplementosComanda");

            migrationBuilder.DropTable(
                name: "ConfiguracaoAcesso");

            migrationBuilder.DropTable(
                name: "ConfiguracaoBalanca");

            migrationBuilder.DropTable(
                name: "ConfiguracaoGeral");

            migrationBuilder.DropTable(
                name: "ConfiguracaoImpressora");

            migrationBuilder.DropTable(
                name: "ConfiguracaoMenew");

            migrationBuilder.DropTable(
                name: "ConfiguracaoTerminal");

            migrationBuilder.DropTable(
                name: "Empresa");

            migrationBuilder.DropTable(
                name: "Frases");

            migrationBuilder.DropTable(
                name: "Pesagens");

            migrationBuilder.DropTable(
                name: "PrecosHorarios");

            migrationBuilder.DropTable(
                name: "ProdutosAdicionaisComanda");

            // Precos, ConfiguracaoComanda and ModelosComanda are dropped after the others. With
            // SQLite foreign keys enforced, dropping a table that another table still references
            // may fail, so keep referencing tables earlier in this list.
            migrationBuilder.DropTable(
                name: "Precos");

            migrationBuilder.DropTable(
                name: "ConfiguracaoComanda");

            migrationBuilder.DropTable(
                name: "ModelosComanda");
        }
    }
}
