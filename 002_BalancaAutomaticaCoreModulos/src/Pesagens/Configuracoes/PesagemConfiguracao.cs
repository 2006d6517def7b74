/*
 * Maps weighings to the Pesagens table, requiring a Descricao of at most 200 characters, and adds
 * a non-unique index on Data.
 */
using BalancaAutomatica.Core.Modulos.Pesagens.Entidades;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace BalancaAutomatica.Core.Modulos.Pesagens.Configuracoes;

internal sealed class PesagemConfiguracao : IEntityTypeConfiguration<Pesagem>
{
    public void Configure(EntityTypeBuilder<Pesagem> builder)
    {
        builder.ToTable("Pesagens");

        builder.Property(p => p.Descricao).HasMaxLength(200).IsRequired();

        builder.HasIndex(p => p.Data);
    }
}
