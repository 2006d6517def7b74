/*
 * Maps the general settings to ConfiguracaoGeral and caps only the accent color, while the
 * encrypted last-weighing date and the flags keep convention mappings.
 */
using BalancaAutomatica.Core.Modulos.Acesso.Entidades;
using BalancaAutomatica.Core.Modulos.Balancas.Entidades;
using BalancaAutomatica.Core.Modulos.Frases.Entidades;
using BalancaAutomatica.Core.Modulos.Geral.Entidades;
using BalancaAutomatica.Core.Modulos.Implantacao.Entidades;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
namespace BalancaAutomatica.Core.Modulos.Geral.Configuracoes;
internal sealed class ConfiguracaoGeralConfiguracao
    : IEntityTypeConfiguration<ConfiguracaoGeral>
{
    public void Configure(EntityTypeBuilder<ConfiguracaoGeral> builder)
    {
        builder.ToTable("ConfiguracaoGeral");
        // Nine characters fit a # plus up to eight hex digits, and the default #E51400 uses seven.
        builder.Property(c => c.CorDestaque).HasMaxLength(9);
    }
}
