/*
 * Tests InicializadorBanco against a real SQLite file in a temporary folder created for each test
 * instance. InicializarAsync creates and migrates the schema, seeds the company, prices, comanda
 * templates and configuration rows, and can add fictitious weighings, all dated by an injected
 * TimeProvider. Each test opens fresh AppDbContext instances on the same file, so a second
 * initialization checks that nothing is seeded twice. Dispose deletes the folder once the contexts
 * are gone.
 */
using BalancaAutomatica.Core.Dados;
using BalancaAutomatica.Core.Modulos.Comandas.Enums;
using BalancaAutomatica.Core.Modulos.Pesagens.Entidades;
using BalancaAutomatica.Core.Modulos.Precos.Enums;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace BalancaAutomatica.Testes.Core;

public sealed class InicializadorBancoTestes : IDisposable
{
    /// <summary>
    /// The template seeds are listed out of title order, with two complements at order 1 and 2.
    /// </summary>
    private static readonly SementesTemplates Sementes = new(
        [("Modelo B", "<p>b</p>"), ("Modelo A", "<p>a</p>")],
        [("Complemento 1", 1, "<p>1</p>"), ("Complemento 2", 2, "<p>2</p>")]);

    /// <summary>
    /// xUnit builds a new class instance for each test, so every test gets its own folder and
    /// database file.
    /// </summary>
    private readonly string _pasta = Directory.CreateTempSubdirectory("balanca-core-").FullName;

    /// <summary>
    /// Pooling=False lets the file close when a context is disposed, which is what allows Dispose
    /// to delete the folder.
    /// </summary>
    private AppDbContext Abrir() => new(new DbContextOptionsBuilder<AppDbContext>()
        .UseSqlite($"Data Source={Path.Combine(_pasta, "balanca.db")};Pooling=False").Options);

    /// <summary>
    /// A fixed clock in UTC keeps the seeded dates and "today" independent of the machine's time
    /// and zone.
    /// </summary>
    private sealed class Relogio(DateTimeOffset agora) : TimeProvider
    {
        public override DateTimeOffset GetUtcNow() => agora;
        public override TimeZoneInfo LocalTimeZone => TimeZoneInfo.Utc;
    }

    [Fact]
    public async Task CriaMigraESemeiaOBancoUmaVezSo()
    {
        var relogio = new Relogio(new DateTimeOffset(2026, 10, 7, 15, 0, 0, TimeSpan.Zero));
        await using (var db = Abrir())
        {
            await InicializadorBanco.InicializarAsync(db, Sementes, relogio);
        }

        await using (var db = Abrir())
        {
            await InicializadorBanco.InicializarAsync(db, Sementes, relogio);
            var modo = await db.Database.SqlQueryRaw<string>("PRAGMA journal_mode").ToListAsync();

            Assert.Equal("wal", Assert.Single(modo));
            Assert.Equal("Minha empresa", (await db.Empresa.SingleAsync()).Nome);
            Assert.NotEmpty(await db.Frases.ToListAsync());
            Assert.All(await db.Frases.ToListAsync(), f => Assert.False(string.IsNullOrWhiteSpace(f.Autor)));
            // Prices are ordered by shortcut key to check the seeded order and the fixed-price one
            // in fourth place.
            var precos = await db.Precos.Include(p => p.Horarios).OrderBy(p => p.TeclaAtalho).ToListAsync();
            Assert.Equal(["Refeição", "Carnes", "Saladas", "Almoço c/ churrasco"], precos.Select(p => p.Titulo));
            Assert.Equal(ModalidadePreco.Fixo, precos[3].Modalidade);
            var faixa = Assert.Single(precos[0].Horarios);
            // The first price has a single time band, 8:00 to 11:00, at 29.90.
            Assert.Equal((new TimeOnly(8, 0), new TimeOnly(11, 0), 29.90m), (faixa.Inicio, faixa.Fim, faixa.Comum.Valor));
            Assert.Equal(2, await db.ModelosComanda.CountAsync());
            // Both seeded complements are inactive.
            Assert.Equal(2, await db.ComplementosComanda.CountAsync(c => !c.Ativo));
            var comanda = await db.ConfiguracaoComanda.Include(c => c.ModeloComanda).Include(c => c.ProdutosAdicionais).SingleAsync();
            // The comanda configuration points to Modelo A, although that was the second seed
            // listed.
            Assert.Equal("Modelo A", comanda.ModeloComanda!.Titulo);
            Assert.Equal(TipoNumeracao.ZeraTodoDia, comanda.TipoNumeracao);
            Assert.Equal(["Refrigerantes", "Sucos", "Outros"], comanda.ProdutosAdicionais.OrderBy(p => p.Ordem).Select(p => p.Descricao));
            Assert.Equal(1, await db.ConfiguracaoBalanca.CountAsync());
            Assert.Equal(1, await db.ConfiguracaoImpressora.CountAsync());
            Assert.Equal(1, await db.ConfiguracaoTerminal.CountAsync());
            Assert.Equal(1, await db.ConfiguracaoMenew.CountAsync());
            Assert.Equal(1, await db.ConfiguracaoAcesso.CountAsync());
            Assert.Equal(1, await db.ConfiguracaoGeral.CountAsync());
            // With no existing weighings, the setup wizard stays unfinished and no weighings are
            // created.
            Assert.Null((await db.ProgressoImplantacao.SingleAsync()).AssistenteConcluidoEm);
            Assert.Empty(await db.Pesagens.ToListAsync());
        }
    }

    [Fact]
    public async Task PesagensFicticiasEntramUmaVezEAContagemContinuaDepoisDeHoje()
    {
        var agora = new DateTimeOffset(2026, 10, 7, 15, 0, 0, TimeSpan.Zero);
        await using (var db = Abrir())
        {
            await InicializadorBanco.InicializarAsync(db, Sementes, new Relogio(agora), gerarPesagensFicticias: true);
        }

        await using (var db = Abrir())
        {
            var total = await db.Pesagens.CountAsync();
            // A second run with the option on must not add any weighings.
            await InicializadorBanco.InicializarAsync(db, Sementes, new Relogio(agora), gerarPesagensFicticias: true);

            Assert.Equal(total, await db.Pesagens.CountAsync());
            var pesagens = await db.Pesagens.ToListAsync();
            // The generated weighings cover 366 distinct dates.
            Assert.Equal(366, pesagens.Select(p => p.Data.Date).Distinct().Count());
            var maiorDeHoje = pesagens.Where(p => p.Data.Date == agora.Date).Max(p => p.Numero);
            var comanda = await db.ConfiguracaoComanda.SingleAsync();
            // The next comanda number continues after the highest number used today, and
            // ReservarNumero for today hands out that same number.
            Assert.Equal(maiorDeHoje + 1, comanda.NumeroProximaComanda);
            Assert.Equal(maiorDeHoje + 1, comanda.ReservarNumero(DateOnly.FromDateTime(agora.Date)));
            // Per-kilo weighings are priced at 39.90 with rounding, the same rule that
            // Pesagem.CalcularTotal applies.
            Assert.All(pesagens.Where(p => p.Modalidade == ModalidadePreco.PorQuilo),
                p => Assert.Equal(Pesagem.CalcularTotal(39.90m, p.PesoAferido, false), p.Total));
        }
    }

    [Fact]
    public async Task BancoQueJaTinhaPesagensTemAImplantacaoConcluida()
    {
        var agora = new DateTimeOffset(2026, 10, 7, 15, 0, 0, TimeSpan.Zero);
        await using (var db = Abrir())
        {
            // The schema is migrated and a weighing saved before the initializer runs, so the
            // database is already in use.
            await db.Database.MigrateAsync();
            db.Pesagens.Add(new Pesagem { Data = agora.DateTime, Numero = 1, Descricao = "Refeição", Total = 10m });
            await db.SaveChangesAsync();
            await InicializadorBanco.InicializarAsync(db, Sementes, new Relogio(agora));

            var progresso = await db.ProgressoImplantacao.SingleAsync();
            // A database that already has weighings is treated as deployed, so the wizard and the
            // scale test are marked done at the clock's time.
            Assert.Equal(agora.DateTime, progresso.AssistenteConcluidoEm);
            Assert.Equal(agora.DateTime, progresso.BalancaTestadaEm);
        }
    }

    [Fact]
    public async Task MigracaoDesfeitaAteOZeroSobeDeNovo()
    {
        await using var db = Abrir();
        // The migrator is used directly so the schema can be migrated down to a target.
        var migrador = db.GetService<IMigrator>();
        // Lists user tables, leaving out SQLite's own tables and the migrations history table.
        var tabelas = () => db.Database
            .SqlQueryRaw<string>("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%' AND name NOT LIKE '__EFMigrations%'")
            .ToListAsync();

        await migrador.MigrateAsync();
        // "0" is EF Core's target for reverting every migration, and afterwards no tables remain.
        await migrador.MigrateAsync("0");
        Assert.Empty(await tabelas());

        await migrador.MigrateAsync();
        // Migrating up again must recreate exactly one table per entity type in the model.
        Assert.Equal(db.Model.GetEntityTypes().Select(e => e.GetTableName()).Order(), (await tabelas()).Order());
    }

    /// <summary>
    /// Deletes the test's folder, which works because pooling is off.
    /// </summary>
    public void Dispose() => Directory.Delete(_pasta, recursive: true);
}
