/*
 * Maps label models to the ModelosComanda table, requiring a title of up to 200 characters and a
 * template.
 */
using BalancaAutomatica.Core.Modulos.Comandas.Entidades;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace BalancaAutomatica.Core.Modulos.Comandas.Configuracoes;

internal sealed class ModeloComandaConfiguracao
    : IEntityTypeConfiguration<ModeloComanda>
{
    public void Configure(EntityTypeBuilder<ModeloComanda> builder)
    {
        builder.ToTable("ModelosComanda");

        builder.Property(m => m.Titulo).HasMaxLength(200).IsRequired();
        // The template gets no length cap, so it takes the provider's unbounded string type.
        builder.Property(m => m.Template).IsRequired();
    }
}
