/*
 * Maps additional products to ProdutosAdicionaisComanda with a required description of up to 50
 * characters, while the link to the settings row is set up on the parent side.
 */
using BalancaAutomatica.Core.Modulos.Comandas.Entidades;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace BalancaAutomatica.Core.Modulos.Comandas.Configuracoes;

internal sealed class ProdutoAdicionalComandaConfiguracao
    : IEntityTypeConfiguration<ProdutoAdicionalComanda>
{
    public void Configure(EntityTypeBuilder<ProdutoAdicionalComanda> builder)
    {
        builder.ToTable("ProdutosAdicionaisComanda");

        builder.Property(p => p.Descricao).HasMaxLength(50).IsRequired();
    }
}
