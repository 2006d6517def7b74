/*
 * Maps terminal settings to the ConfiguracaoTerminal table. The three phrases are required, with
 * at most 200 characters each, and the two custom audio file paths are capped at 260 characters.
 */
using BalancaAutomatica.Core.Modulos.Terminais.Entidades;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace BalancaAutomatica.Core.Modulos.Terminais.Configuracoes;

internal sealed class ConfiguracaoTerminalConfiguracao : IEntityTypeConfiguration<ConfiguracaoTerminal>
{
    public void Configure(EntityTypeBuilder<ConfiguracaoTerminal> builder)
    {
        builder.ToTable("ConfiguracaoTerminal");

        builder.Property(c => c.FraseInicial).HasMaxLength(200).IsRequired();

        builder.Property(c => c.FrasePesagem).HasMaxLength(200).IsRequired();

        builder.Property(c => c.FraseFinal).HasMaxLength(200).IsRequired();

        // These path columns are nullable, so a terminal without a custom audio file stores null.
        builder.Property(c => c.ArquivoAudioPesagemCustomizado).HasMaxLength(260);

        builder.Property(c => c.ArquivoAudioFinalCustomizado).HasMaxLength(260);
    }
}
