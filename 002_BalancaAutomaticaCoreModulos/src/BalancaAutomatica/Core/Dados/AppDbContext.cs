using BalancaAutomatica.Core.Modulos.Acesso.Entidades;
using BalancaAutomatica.Core.Modulos.Balancas.Entidades;
using BalancaAutomatica.Core.Modulos.Comandas.Entidades;
using BalancaAutomatica.Core.Modulos.Empresas.Entidades;
using BalancaAutomatica.Core.Modulos.Frases.Entidades;
using BalancaAutomatica.Core.Modulos.Geral.Entidades;
using BalancaAutomatica.Core.Modulos.Impressoras.Entidades;
using BalancaAutomatica.Core.Modulos.Implantacao.Entidades;
using BalancaAutomatica.Core.Modulos.Licenciamento.Entidades;
using BalancaAutomatica.Core.Modulos.Menew.Entidades;
using BalancaAutomatica.Core.Modulos.Precos.Entidades;
using BalancaAutomatica.Core.Modulos.Pesagens.Entidades;
using BalancaAutomatica.Core.Modulos.Terminais.Entidades;
using Microsoft.EntityFrameworkCore;

namespace BalancaAutomatica.Core.Dados;

/// <summary>Contexto do banco SQLite compartilhado pelo servidor e pelo cliente.</summary>
public sealed class AppDbContext : DbContext
{
    /// <summary>
    /// Options are injected so the server, the client and the design-time factory can each choose
    /// their own connection string.
    /// </summary>
    public AppDbContext(DbContextOptions<AppDbContext> options) : base(options) { }

    public DbSet<Preco> Precos => Set<Preco>();
    public DbSet<PrecoHorario> PrecosHorarios => Set<PrecoHorario>();
    public DbSet<Pesagem> Pesagens => Set<Pesagem>();
    public DbSet<Empresa> Empresa => Set<Empresa>();
    public DbSet<Frase> Frases => Set<Frase>();
    public DbSet<ModeloComanda> ModelosComanda => Set<ModeloComanda>();
    public DbSet<ComplementoComanda> ComplementosComanda => Set<ComplementoComanda>();
    public DbSet<ConfiguracaoComanda> ConfiguracaoComanda => Set<ConfiguracaoComanda>();
    public DbSet<ProdutoAdicionalComanda> ProdutosAdicionaisComanda => Set<ProdutoAdicionalComanda>();
    public DbSet<ConfiguracaoBalanca> ConfiguracaoBalanca => Set<ConfiguracaoBalanca>();
    public DbSet<ConfiguracaoImpressora> ConfiguracaoImpressora => Set<ConfiguracaoImpressora>();
    public DbSet<ConfiguracaoTerminal> ConfiguracaoTerminal => Set<ConfiguracaoTerminal>();
    public DbSet<ConfiguracaoMenew> ConfiguracaoMenew => Set<ConfiguracaoMenew>();
    public DbSet<ConfiguracaoAcesso> ConfiguracaoAcesso => Set<ConfiguracaoAcesso>();
    public DbSet<ConfiguracaoGeral> ConfiguracaoGeral => Set<ConfiguracaoGeral>();
    public DbSet<Ativacao> Ativacoes => Set<Ativacao>();
    public DbSet<ProgressoImplantacao> ProgressoImplantacao => Set<ProgressoImplantacao>();

    /// <summary>
    /// Conventions run before the per-entity configurations, so a single mapping there can still
    /// override the precision or the enum conversion set here.
    /// </summary>
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        // todo dinheiro/quantidade com 4 casas de precisão
        configurationBuilder.Properties<decimal>().HavePrecision(18, 4);

        // todo enum guarda o NOME como texto (SQLite não tem enum original) e tem tamanho máximo
        // definido — folga de sobra para o maior valor atual, e com aviso de erro se algum enum
        // estourar no futuro.
        configurationBuilder.Properties<Enum>().HaveConversion<string>().HaveMaxLength(40);
    }

    /// <summary>
    /// Adding an entity needs both a DbSet here and an IEntityTypeConfiguration in this assembly. A
    /// configuration in another assembly is never picked up.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // todo busca todas as IEntityTypeConfiguration<T> do assembly (uma por entidade)
        modelBuilder.ApplyConfigurationsFromAssembly(typeof(AppDbContext).Assembly);
    }
}

/// <summary>Usado só pelas ferramentas do EF (dotnet ef ...) em tempo de design.</summary>
internal sealed class AppDbContextDesignTimeFactory : Microsoft.EntityFrameworkCore.Design.IDesignTimeDbContextFactory<AppDbContext>
{
    /// <summary>
    /// The design-time file only lets migrations be generated. It is never the database the app
    /// opens at runtime.
    /// </summary>
    public AppDbContext CreateDbContext(string[] args) =>
        new(new DbContextOptionsBuilder<AppDbContext>().UseSqlite("Data Source=design-time.db").Options);
}
