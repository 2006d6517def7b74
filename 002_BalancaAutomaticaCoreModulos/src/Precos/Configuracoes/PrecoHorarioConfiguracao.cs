/*
 * Maps price time slots to the PrecosHorarios table and stores each slot's Comum, Especial and
 * Especial2 value sets as complex properties, which means as columns of the slot's own row.
 */
using BalancaAutomatica.Core.Modulos.Precos.Entidades;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace BalancaAutomatica.Core.Modulos.Precos.Configuracoes;

internal sealed class PrecoHorarioConfiguracao : IEntityTypeConfiguration<PrecoHorario>
{
    public void Configure(EntityTypeBuilder<PrecoHorario> builder)
    {
        builder.ToTable("PrecosHorarios");

        builder.ComplexProperty(h => h.Comum);

        builder.ComplexProperty(h => h.Especial);

        builder.ComplexProperty(h => h.Especial2);
    }
}
