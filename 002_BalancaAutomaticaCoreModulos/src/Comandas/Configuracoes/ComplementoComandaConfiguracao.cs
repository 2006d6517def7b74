/*
 * Maps print complements to the ComplementosComanda table, requiring a title of up to 200
 * characters and a template.
 */
using BalancaAutomatica.Core.Modulos.Comandas.Entidades;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace BalancaAutomatica.Core.Modulos.Comandas.Configuracoes;

internal sealed class ComplementoComandaConfiguracao
    : IEntityTypeConfiguration<ComplementoComanda>
{
    public void Configure(EntityTypeBuilder<ComplementoComanda> builder)
    {
        builder.ToTable("ComplementosComanda");

        builder.Property(c => c.Titulo).HasMaxLength(200).IsRequired();
        // The template gets no length cap, so it takes the provider's unbounded string type.
        builder.Property(c => c.Template).IsRequired();
    }
}
