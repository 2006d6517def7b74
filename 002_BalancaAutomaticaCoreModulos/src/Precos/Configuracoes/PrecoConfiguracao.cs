/*
 * Maps prices to the Precos table. It requires Titulo, makes TeclaAtalho unique so no two prices
 * share a key, leaves DescricaoAVontade unmapped and stores the three ValoresPreco sets as columns
 * of the price row.
 */
using BalancaAutomatica.Core.Modulos.Precos.Entidades;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace BalancaAutomatica.Core.Modulos.Precos.Configuracoes;

internal sealed class PrecoConfiguracao : IEntityTypeConfiguration<Preco>
{
    public void Configure(EntityTypeBuilder<Preco> builder)
    {
        builder.ToTable("Precos");

        builder.Property(p => p.Titulo).HasMaxLength(200).IsRequired();

        builder.Property(p => p.TituloAVontade).HasMaxLength(200);

        builder.HasIndex(p => p.TeclaAtalho).IsUnique();

        builder.Ignore(p => p.DescricaoAVontade);

        builder.ComplexProperty(p => p.Comum);

        builder.ComplexProperty(p => p.Especial);

        builder.ComplexProperty(p => p.Especial2);

        // Each PrecoHorario points to its price through PrecoId; deleting a price also deletes its
        // time slots.
        builder.HasMany(p => p.Horarios).WithOne().HasForeignKey(h => h.PrecoId).OnDelete(DeleteBehavior.Cascade);
    }
}
