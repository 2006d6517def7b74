/*
 * Maps the Menew settings to the ConfiguracaoMenew table and caps Login and Store at 200
 * characters each, leaving the other columns to EF Core conventions.
 */
using BalancaAutomatica.Core.Modulos.Menew.Entidades;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace BalancaAutomatica.Core.Modulos.Menew.Configuracoes;

internal sealed class ConfiguracaoMenewConfiguracao : IEntityTypeConfiguration<ConfiguracaoMenew>
{
    public void Configure(EntityTypeBuilder<ConfiguracaoMenew> builder)
    {
        builder.ToTable("ConfiguracaoMenew");

        builder.Property(c => c.Login).HasMaxLength(200);

        builder.Property(c => c.Store).HasMaxLength(200);
    }
}
