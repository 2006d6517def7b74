/*
 * Builds the application's initial database schema through Entity Framework Core migrations: Up
 * creates seventeen tables and five indexes, and Down drops those same seventeen tables. All
 * tables except Ativacoes are keyed by a Guid stored as TEXT, booleans are stored as INTEGER,
 * dates and times as TEXT, and every decimal is declared as TEXT with precision 18 and scale 4.
 * Three foreign keys link the tables: ConfiguracaoComanda to ModelosComanda, PrecosHorarios to
 * Precos, and ProdutosAdicionaisComanda to ConfiguracaoComanda. Up creates each referenced table
 * before the table that points at it, and Down drops each dependent table before its principal, so
 * both directions satisfy the constraints.
 */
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
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Ativacoes is the only table keyed by a string instead of a Guid, limited to 200
            // characters. Inserting a second row with an Id that already exists fails on the
            // primary key. Token is unbounded text and may be null.
            migrationBuilder.CreateTable(
                name: "Ativacoes",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Token = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Ativacoes", x => x.Id);
                });

            // This table has no foreign keys and no index besides its key. Ordem is a plain
            // non-null integer, so the schema does not stop two rows from sharing the same value
            // or leaving gaps. Template is required text with no length limit.
            migrationBuilder.CreateTable(
                name: "ComplementosComanda",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Ativo = table.Column<bool>(type: "INTEGER", nullable: false),
                    Titulo = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Ordem = table.Column<int>(type: "INTEGER", nullable: false),
                    Template = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ComplementosComanda", x => x.Id);
                });

            // UsarControleAcesso is a required flag, while both hash columns are nullable text
            // with no length limit. The database only stores these strings as given and derives
            // nothing from them.
            migrationBuilder.CreateTable(
                name: "ConfiguracaoAcesso",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    UsarControleAcesso = table.Column<bool>(type: "INTEGER", nullable: false),
                    SenhaAdminHash = table.Column<string>(type: "TEXT", nullable: true),
                    SenhaGerenteHash = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ConfiguracaoAcesso", x => x.Id);
                });

            // BaudRate and DataBits are stored as integers, but BitsParada and Paridade are text
            // of at most 40 characters, so their values round-trip as strings. TaraPrato and
            // PesoMinimo carry scale 4. For example, 0.1250 fits the declared scale, but a value
            // with a fifth decimal place does not.
            migrationBuilder.CreateTable(
                name: "ConfiguracaoBalanca",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Modelo = table.Column<string>(type: "TEXT", maxLength: 60, nullable: false),
                    Porta = table.Column<string>(type: "TEXT", maxLength: 60, nullable: false),
                    BaudRate = table.Column<int>(type: "INTEGER", nullable: false),
                    DataBits = table.Column<int>(type: "INTEGER", nullable: false),
                    BitsParada = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false),
                    Paridade = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false),
                    TaraPrato = table.Column<decimal>(type: "TEXT", precision: 18, scale: 4, nullable: false),
                    PesoMinimo = table.Column<decimal>(type: "TEXT", precision: 18, scale: 4, nullable: false),
                    UsarBalancaVirtual = table.Column<bool>(type: "INTEGER", nullable: false),
                    QuantidadeAfericoesNecessarias = table.Column<int>(type: "INTEGER", nullable: false),
                    IntervaloAfericoesMs = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // A Guid key means any number of rows may exist. The schema itself does not
                    // restrict this table to a single row.
                    table.PrimaryKey("PK_ConfiguracaoBalanca", x => x.Id);
                });

            // CorDestaque is capped at 9 characters, and the three flags are required.
            // DataUltimaPesagemCifrada is nullable text with no length limit, and the database
            // treats it as an opaque string.
            migrationBuilder.CreateTable(
                name: "ConfiguracaoGeral",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    CorDestaque = table.Column<string>(type: "TEXT", maxLength: 9, nullable: false),
                    TemaEscuro = table.Column<bool>(type: "INTEGER", nullable: false),
                    TruncarValorAferido = table.Column<bool>(type: "INTEGER", nullable: false),
                    IniciarComWindows = table.Column<bool>(type: "INTEGER", nullable: false),
                    DataUltimaPesagemCifrada = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ConfiguracaoGeral", x => x.Id);
                });

            // NomeImpressora is optional and capped at 300 characters, so a row can exist before
            // any printer name is stored. ColunasFonteNormal and PaginaCodigo are required
            // integers, and the two flags are required booleans.
            migrationBuilder.CreateTable(
                name: "ConfiguracaoImpressora",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    NomeImpressora = table.Column<string>(type: "TEXT", maxLength: 300, nullable: true),
                    ColunasFonteNormal = table.Column<int>(type: "INTEGER", nullable: false),
                    PaginaCodigo = table.Column<int>(type: "INTEGER", nullable: false),
                    CortarPapelAoFinal = table.Column<bool>(type: "INTEGER", nullable: false),
                    UsarImpressoraVirtual = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ConfiguracaoImpressora", x => x.Id);
                });

            // Login and Store are required text of at most 200 characters. SenhaProtegida may be
            // null and has no length limit.
            migrationBuilder.CreateTable(
                name: "ConfiguracaoMenew",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Habilitado = table.Column<bool>(type: "INTEGER", nullable: false),
                    Login = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    SenhaProtegida = table.Column<string>(type: "TEXT", nullable: true),
                    Store = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ConfiguracaoMenew", x => x.Id);
                });

            // Each customized-audio flag is paired with a nullable file column capped at 260
            // characters, so the file may be absent even when its flag is stored. Logo holds raw
            // bytes in a nullable BLOB. Every other text column here is required and capped at 40
            // or 200 characters.
            migrationBuilder.CreateTable(
                name: "ConfiguracaoTerminal",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    FraseInicial = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    FrasePesagem = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    FraseFinal = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    ModeloTerminal = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false),
                    HabilitarAudio = table.Column<bool>(type: "INTEGER", nullable: false),
                    Voz = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false),
                    UsarAudioPesagemCustomizado = table.Column<bool>(type: "INTEGER", nullable: false),
                    ArquivoAudioPesagemCustomizado = table.Column<string>(type: "TEXT", maxLength: 260, nullable: true),
                    UsarAudioFinalCustomizado = table.Column<bool>(type: "INTEGER", nullable: false),
                    ArquivoAudioFinalCustomizado = table.Column<string>(type: "TEXT", maxLength: 260, nullable: true),
                    InformacaoTotalPesagem = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false),
                    ModoJanela = table.Column<bool>(type: "INTEGER", nullable: false),
                    Logo = table.Column<byte[]>(type: "BLOB", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ConfiguracaoTerminal", x => x.Id);
                });

            // Every text column is required, each with its own cap. Estado allows at most 2
            // characters and Cep at most 8. LogoComanda is the only optional column and holds raw
            // bytes.
            migrationBuilder.CreateTable(
                name: "Empresa",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Nome = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Endereco = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    EnderecoNumero = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    Bairro = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Cidade = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Estado = table.Column<string>(type: "TEXT", maxLength: 2, nullable: false),
                    Cep = table.Column<string>(type: "TEXT", maxLength: 8, nullable: false),
                    Telefone = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    Celular = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    Email = table.Column<string>(type: "TEXT", maxLength: 150, nullable: false),
                    Site = table.Column<string>(type: "TEXT", maxLength: 300, nullable: false),
                    LogoComanda = table.Column<byte[]>(type: "BLOB", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Empresa", x => x.Id);
                });

            // Descricao is required and capped at 200 characters, and Autor is required and capped
            // at 100. Ativo is a required flag, with no index on it.
            migrationBuilder.CreateTable(
                name: "Frases",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Ativo = table.Column<bool>(type: "INTEGER", nullable: false),
                    Descricao = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Autor = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Frases", x => x.Id);
                });

            // ModelosComanda must be created before ConfiguracaoComanda, because that table's
            // foreign key references this table's Id. The reversed order would declare a
            // constraint against a table that does not yet exist.
            migrationBuilder.CreateTable(
                name: "ModelosComanda",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Titulo = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Template = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModelosComanda", x => x.Id);
                });

            // Data is a DateTime stored as TEXT and indexed further down. Codigo is the only
            // optional column. ValorUnitario, PesoAferido, Quantidade and Total are required
            // decimals with scale 4, and AVontade is a required flag.
            migrationBuilder.CreateTable(
                name: "Pesagens",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Data = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Numero = table.Column<int>(type: "INTEGER", nullable: false),
                    Modalidade = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false),
                    Descricao = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Codigo = table.Column<int>(type: "INTEGER", nullable: true),
                    ValorUnitario = table.Column<decimal>(type: "TEXT", precision: 18, scale: 4, nullable: false),
                    PesoAferido = table.Column<decimal>(type: "TEXT", precision: 18, scale: 4, nullable: false),
                    AVontade = table.Column<bool>(type: "INTEGER", nullable: false),
                    Quantidade = table.Column<decimal>(type: "TEXT", precision: 18, scale: 4, nullable: false),
                    Total = table.Column<decimal>(type: "TEXT", precision: 18, scale: 4, nullable: false)
                },
                constraints: table =>
                {
                    // Numero is an ordinary column with no unique index. Only Id identifies a
                    // weighing row.
                    table.PrimaryKey("PK_Pesagens", x => x.Id);
                });

            // Each row holds three groups of four columns, prefixed Comum_, Especial_ and
            // Especial2_. In every group the two Codigo columns are nullable integers, and the two
            // Valor columns are required decimals. TeclaAtalho gets a unique index below. The
            // seven day columns are required text capped at 40 characters each.
            migrationBuilder.CreateTable(
                name: "Precos",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Titulo = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    TeclaAtalho = table.Column<int>(type: "INTEGER", nullable: false),
                    Modalidade = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false),
                    TituloAVontade = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    Padrao = table.Column<bool>(type: "INTEGER", nullable: false),
                    Tara = table.Column<decimal>(type: "TEXT", precision: 18, scale: 4, nullable: false),
                    Segunda = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false),
                    Terca = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false),
                    Quarta = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false),
                    Quinta = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false),
                    Sexta = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false),
                    Sabado = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false),
                    Domingo = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false),
                    UtilizarPoliticaAVontade = table.Column<bool>(type: "INTEGER", nullable: false),
                    UtilizarCodigo = table.Column<bool>(type: "INTEGER", nullable: false),
                    UtilizarPrecosPorHorario = table.Column<bool>(type: "INTEGER", nullable: false),
                    Comum_Codigo = table.Column<int>(type: "INTEGER", nullable: true),
                    Comum_CodigoAVontade = table.Column<int>(type: "INTEGER", nullable: true),
                    Comum_Valor = table.Column<decimal>(type: "TEXT", precision: 18, scale: 4, nullable: false),
                    Comum_ValorAVontade = table.Column<decimal>(type: "TEXT", precision: 18, scale: 4, nullable: false),
                    Especial_Codigo = table.Column<int>(type: "INTEGER", nullable: true),
                    Especial_CodigoAVontade = table.Column<int>(type: "INTEGER", nullable: true),
                    Especial_Valor = table.Column<decimal>(type: "TEXT", precision: 18, scale: 4, nullable: false),
                    Especial_ValorAVontade = table.Column<decimal>(type: "TEXT", precision: 18, scale: 4, nullable: false),
                    Especial2_Codigo = table.Column<int>(type: "INTEGER", nullable: true),
                    Especial2_CodigoAVontade = table.Column<int>(type: "INTEGER", nullable: true),
                    Especial2_Valor = table.Column<decimal>(type: "TEXT", precision: 18, scale: 4, nullable: false),
                    Especial2_ValorAVontade = table.Column<decimal>(type: "TEXT", precision: 18, scale: 4, nullable: false)
                },
                constraints: table =>
                {
                    // Precos is created here, before PrecosHorarios, whose foreign key points at
                    // this Id.
                    table.PrimaryKey("PK_Precos", x => x.Id);
                });

            // All eleven timestamp columns are nullable, so a freshly inserted row can have none
            // of them set. PendenciasOcultas is the only required column besides Id.
            migrationBuilder.CreateTable(
                name: "ProgressoImplantacao",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    LicencaValidadaEm = table.Column<DateTime>(type: "TEXT", nullable: true),
                    PrecosConferidosEm = table.Column<DateTime>(type: "TEXT", nullable: true),
                    EmpresaConferidaEm = table.Column<DateTime>(type: "TEXT", nullable: true),
                    ModeloComandaEscolhidoEm = table.Column<DateTime>(type: "TEXT", nullable: true),
                    ComandaConferidaEm = table.Column<DateTime>(type: "TEXT", nullable: true),
                    ComplementosConferidosEm = table.Column<DateTime>(type: "TEXT", nullable: true),
                    BalancaTestadaEm = table.Column<DateTime>(type: "TEXT", nullable: true),
                    ImpressoraTestadaEm = table.Column<DateTime>(type: "TEXT", nullable: true),
                    TerminalConferidoEm = table.Column<DateTime>(type: "TEXT", nullable: true),
                    AparenciaConferidaEm = table.Column<DateTime>(type: "TEXT", nullable: true),
                    AssistenteConcluidoEm = table.Column<DateTime>(type: "TEXT", nullable: true),
                    PendenciasOcultas = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProgressoImplantacao", x => x.Id);
                });

            // The non-null ModeloComandaId means every row must reference an existing
            // ModelosComanda row when it is inserted. DataUltimaComanda is a DateOnly stored as
            // TEXT and may be null. IniciarZeraTodoDia is an integer, not a boolean.
            // TemplateCodigo is required and capped at 12 characters.
            migrationBuilder.CreateTable(
                name: "ConfiguracaoComanda",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    ModeloComandaId = table.Column<Guid>(type: "TEXT", nullable: false),
                    TipoNumeracao = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false),
                    NumeroProximaComanda = table.Column<int>(type: "INTEGER", nullable: false),
                    DataUltimaComanda = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    IniciarZeraTodoDia = table.Column<int>(type: "INTEGER", nullable: false),
                    ExibirFrases = table.Column<bool>(type: "INTEGER", nullable: false),
                    QuantidadeLinhasEmBranco = table.Column<int>(type: "INTEGER", nullable: false),
                    MensagemRodape = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    ImprimirCodigoBarras = table.Column<bool>(type: "INTEGER", nullable: false),
                    ModeloCodigo = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false),
                    TemplateCodigo = table.Column<string>(type: "TEXT", maxLength: 12, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ConfiguracaoComanda", x => x.Id);
                    // Restrict blocks deleting a ModelosComanda row while any ConfiguracaoComanda
                    // row still points at it. The dependent row must be repointed or removed
                    // first.
                    table.ForeignKey(
                        name: "FK_ConfiguracaoComanda_ModelosComanda_ModeloComandaId",
                        column: x => x.ModeloComandaId,
                        principalTable: "ModelosComanda",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // PrecosHorarios repeats the same twelve Comum_/Especial_/Especial2_ columns as
            // Precos, with the same nullability, and adds an Inicio and Fim time pair. Both times
            // are stored as TEXT and are required.
            migrationBuilder.CreateTable(
                name: "PrecosHorarios",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    PrecoId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Inicio = table.Column<TimeOnly>(type: "TEXT", nullable: false),
                    Fim = table.Column<TimeOnly>(type: "TEXT", nullable: false),
                    Comum_Codigo = table.Column<int>(type: "INTEGER", nullable: true),
                    Comum_CodigoAVontade = table.Column<int>(type: "INTEGER", nullable: true),
                    Comum_Valor = table.Column<decimal>(type: "TEXT", precision: 18, scale: 4, nullable: false),
                    Comum_ValorAVontade = table.Column<decimal>(type: "TEXT", precision: 18, scale: 4, nullable: false),
                    Especial_Codigo = table.Column<int>(type: "INTEGER", nullable: true),
                    Especial_CodigoAVontade = table.Column<int>(type: "INTEGER", nullable: true),
                    Especial_Valor = table.Column<decimal>(type: "TEXT", precision: 18, scale: 4, nullable: false),
                    Especial_ValorAVontade = table.Column<decimal>(type: "TEXT", precision: 18, scale: 4, nullable: false),
                    Especial2_Codigo = table.Column<int>(type: "INTEGER", nullable: true),
                    Especial2_CodigoAVontade = table.Column<int>(type: "INTEGER", nullable: true),
                    Especial2_Valor = table.Column<decimal>(type: "TEXT", precision: 18, scale: 4, nullable: false),
                    Especial2_ValorAVontade = table.Column<decimal>(type: "TEXT", precision: 18, scale: 4, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PrecosHorarios", x => x.Id);
                    // Cascade means deleting a Precos row also deletes every PrecosHorarios row
                    // whose PrecoId matches it. For example, removing a price with three schedule
                    // rows removes four rows in total.
                    table.ForeignKey(
                        name: "FK_PrecosHorarios_Precos_PrecoId",
                        column: x => x.PrecoId,
                        principalTable: "Precos",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each row must point at an existing ConfiguracaoComanda row. Descricao is capped at
            // 50 characters, and ValorUnitario is the only nullable decimal in the schema, so an
            // extra product can be stored without a price.
            migrationBuilder.CreateTable(
                name: "ProdutosAdicionaisComanda",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    ConfiguracaoComandaId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Descricao = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    Ordem = table.Column<int>(type: "INTEGER", nullable: false),
                    ValorUnitario = table.Column<decimal>(type: "TEXT", precision: 18, scale: 4, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProdutosAdicionaisComanda", x => x.Id);
                    // Cascade here forms a chain with the Restrict above. Deleting a
                    // ConfiguracaoComanda row removes its extra products, but a ModelosComanda row
                    // cannot be deleted while a ConfiguracaoComanda row references it.
                    table.ForeignKey(
                        name: "FK_ProdutosAdicionaisComanda_ConfiguracaoComanda_ConfiguracaoComandaId",
                        column: x => x.ConfiguracaoComandaId,
                        principalTable: "ConfiguracaoComanda",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This is a non-unique index on the foreign-key column, so several ConfiguracaoComanda
            // rows may share one ModeloComandaId.
            migrationBuilder.CreateIndex(
                name: "IX_ConfiguracaoComanda_ModeloComandaId",
                table: "ConfiguracaoComanda",
                column: "ModeloComandaId");

            // This is a non-unique index on Pesagens.Data, so lookups and range filters by date
            // can use it. Many weighings may share the same timestamp.
            migrationBuilder.CreateIndex(
                name: "IX_Pesagens_Data",
                table: "Pesagens",
                column: "Data");

            // This index is unique, so no two Precos rows may share a TeclaAtalho value. Inserting
            // or updating a row to a value already in use fails with a constraint error.
            migrationBuilder.CreateIndex(
                name: "IX_Precos_TeclaAtalho",
                table: "Precos",
                column: "TeclaAtalho",
                unique: true);

            // This index covers the foreign key, so finding the schedule rows of one Precos row,
            // including during cascade deletes, uses it.
            migrationBuilder.CreateIndex(
                name: "IX_PrecosHorarios_PrecoId",
                table: "PrecosHorarios",
                column: "PrecoId");

            // This index covers the foreign key used when ProdutosAdicionaisComanda rows are
            // loaded or cascaded for one ConfiguracaoComanda row.
            migrationBuilder.CreateIndex(
                name: "IX_ProdutosAdicionaisComanda_ConfiguracaoComandaId",
                table: "ProdutosAdicionaisComanda",
                column: "ConfiguracaoComandaId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The tables that neither reference nor are referenced by others can be dropped in any
            // order. Only the three foreign-key pairs below constrain the sequence.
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

            // PrecosHorarios is dropped before Precos, because its rows reference Precos.Id.
            // Dropping Precos first would leave a constraint pointing at a missing table.
            migrationBuilder.DropTable(
                name: "PrecosHorarios");

            // ProdutosAdicionaisComanda goes before ConfiguracaoComanda for the same reason, since
            // it holds that table's foreign key.
            migrationBuilder.DropTable(
                name: "ProdutosAdicionaisComanda");

            migrationBuilder.DropTable(
                name: "ProgressoImplantacao");

            // Precos is dropped only after PrecosHorarios is gone, which the earlier step ensures.
            migrationBuilder.DropTable(
                name: "Precos");

            // ConfiguracaoComanda is dropped after its dependent ProdutosAdicionaisComanda and
            // before ModelosComanda, which it references.
            migrationBuilder.DropTable(
                name: "ConfiguracaoComanda");

            // ModelosComanda is dropped last, once no table with a foreign key to it remains.
            migrationBuilder.DropTable(
                name: "ModelosComanda");
        }
    }
}
