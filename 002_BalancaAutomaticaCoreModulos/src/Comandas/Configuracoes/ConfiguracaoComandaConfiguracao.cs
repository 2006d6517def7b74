/*
 * Maps numbering and barcode settings to ConfiguracaoComanda, links them to the chosen label model
 * and owns their additional products.
 */
using BalancaAutomatica.Core.Modulos.Comandas.Entidades;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace BalancaAutomatica.Core.Modulos.Comandas.Configuracoes;

internal sealed class ConfiguracaoComandaConfiguracao
    : IEntityTypeConfiguration<ConfiguracaoComanda>
{
    public void Configure(EntityTypeBuilder<ConfiguracaoComanda> builder)
    {
        builder.ToTable("ConfiguracaoComanda");

        builder.Property(c => c.MensagemRodape).HasMaxLength(200);
        builder.Property(c => c.TemplateCodigo).HasMaxLength(12);

        // Restrict blocks deleting a label model while a settings row still points at it.
        builder.HasOne(c => c.ModeloComanda)
               .WithMany()
               .HasForeignKey(c => c.ModeloComandaId)
               .OnDelete(DeleteBehavior.Restrict);

        // Cascade deletes the additional products together with their settings row.
        builder.HasMany(c => c.ProdutosAdicionais)
               .WithOne()
               .HasForeignKey(p => p.ConfiguracaoComandaId)
               .OnDelete(DeleteBehavior.Cascade);
    }
}
