/*
 * Maps the activation entity to the Ativacoes table and caps its string Id, which EF Core takes as
 * the key by convention, at 200 characters.
 */
using BalancaAutomatica.Core.Modulos.Licenciamento.Entidades;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace BalancaAutomatica.Core.Modulos.Licenciamento.Configuracoes;

internal sealed class AtivacaoConfiguracao : IEntityTypeConfiguration<Ativacao>
{
    public void Configure(EntityTypeBuilder<Ativacao> builder)
    {
        builder.ToTable("Ativacoes");

        builder.Property(a => a.Id).HasMaxLength(200);
    }
}
