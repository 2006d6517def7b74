/*
 * Maps the scale settings to the ConfiguracaoBalanca table and caps the two text columns it holds.
 */
using BalancaAutomatica.Core.Modulos.Balancas.Entidades;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace BalancaAutomatica.Core.Modulos.Balancas.Configuracoes;

internal sealed class ConfiguracaoBalancaConfiguracao
    : IEntityTypeConfiguration<ConfiguracaoBalanca>
{
    public void Configure(EntityTypeBuilder<ConfiguracaoBalanca> builder)
    {
        builder.ToTable("ConfiguracaoBalanca");
        // Model and port are each required and capped at 60 characters, while the serial and tare
        // columns keep convention defaults.
        builder.Property(c => c.Modelo).HasMaxLength(60).IsRequired();
        builder.Property(c => c.Porta).HasMaxLength(60).IsRequired();
    }
}
