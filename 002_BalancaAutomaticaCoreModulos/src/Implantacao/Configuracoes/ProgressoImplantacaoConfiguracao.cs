/*
 * Maps the setup-wizard progress to the ProgressoImplantacao table, storing each step's nullable
 * completion time and the hidden-pending flag by convention.
 */
using BalancaAutomatica.Core.Modulos.Implantacao.Entidades;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace BalancaAutomatica.Core.Modulos.Implantacao.Configuracoes;

internal sealed class ProgressoImplantacaoConfiguracao
    : IEntityTypeConfiguration<ProgressoImplantacao>
{
    public void Configure(EntityTypeBuilder<ProgressoImplantacao> builder)
    {
        builder.ToTable("ProgressoImplantacao");
    }
}
