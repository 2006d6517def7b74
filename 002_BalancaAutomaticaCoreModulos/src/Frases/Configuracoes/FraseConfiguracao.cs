/*
 * Maps footer phrases to the Frases table, requiring text of up to 200 characters and an author of
 * up to 100, while the active flag keeps its convention mapping.
 */
using BalancaAutomatica.Core.Modulos.Frases.Entidades;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace BalancaAutomatica.Core.Modulos.Frases.Configuracoes;

internal sealed class FraseConfiguracao : IEntityTypeConfiguration<Frase>
{
    public void Configure(EntityTypeBuilder<Frase> builder)
    {
        builder.ToTable("Frases");

        builder.Property(f => f.Descricao).HasMaxLength(200).IsRequired();
        builder.Property(f => f.Autor).HasMaxLength(100).IsRequired();
    }
}
