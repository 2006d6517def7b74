/*
 * Maps the printer settings entity for Entity Framework Core, storing it in the
 * ConfiguracaoImpressora table with the printer name capped at 300 characters.
 */
using BalancaAutomatica.Core.Modulos.Impressoras.Entidades;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace BalancaAutomatica.Core.Modulos.Impressoras.Configuracoes;

internal sealed class ConfiguracaoImpressoraConfiguracao : IEntityTypeConfiguration<ConfiguracaoImpressora>
{
    public void Configure(EntityTypeBuilder<ConfiguracaoImpressora> builder)
    {
        builder.ToTable("ConfiguracaoImpressora");

        builder.Property(c => c.NomeImpressora).HasMaxLength(300);
    }
}
