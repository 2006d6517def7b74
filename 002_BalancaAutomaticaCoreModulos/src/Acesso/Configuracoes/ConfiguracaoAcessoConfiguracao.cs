/*
 * Maps the access settings to the ConfiguracaoAcesso table and leaves every column, including the
 * password hashes, to Entity Framework Core conventions.
 */
using BalancaAutomatica.Core.Modulos.Acesso.Entidades;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace BalancaAutomatica.Core.Modulos.Acesso.Configuracoes;

internal sealed class ConfiguracaoAcessoConfiguracao
    : IEntityTypeConfiguration<ConfiguracaoAcesso>
{
    public void Configure(EntityTypeBuilder<ConfiguracaoAcesso> builder)
    {
        builder.ToTable("ConfiguracaoAcesso");
    }
}
