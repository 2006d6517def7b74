/*
 * Maps the single company record to the Empresa table, capping the length of each address and
 * contact column and marking the name required.
 */
using BalancaAutomatica.Core.Modulos.Empresas.Entidades;
using BalancaAutomatica.Core.Modulos.Frases.Entidades;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace BalancaAutomatica.Core.Modulos.Empresas.Configuracoes;

internal sealed class EmpresaConfiguracao : IEntityTypeConfiguration<Empresa>
{
    public void Configure(EntityTypeBuilder<Empresa> builder)
    {
        builder.ToTable("Empresa");

        builder.Property(e => e.Nome).HasMaxLength(200).IsRequired();
        builder.Property(e => e.Endereco).HasMaxLength(200);
        builder.Property(e => e.EnderecoNumero).HasMaxLength(50);
        builder.Property(e => e.Bairro).HasMaxLength(200);
        builder.Property(e => e.Cidade).HasMaxLength(100);
        // Two characters hold the state abbreviation; eight hold a postal code written without its
        // hyphen.
        builder.Property(e => e.Estado).HasMaxLength(2);
        builder.Property(e => e.Cep).HasMaxLength(8);
        builder.Property(e => e.Telefone).HasMaxLength(50);
        builder.Property(e => e.Celular).HasMaxLength(50);
        builder.Property(e => e.Email).HasMaxLength(150);
        builder.Property(e => e.Site).HasMaxLength(300);

        // Contato is computed from Telefone and Celular, joined with " / " and skipping blanks, so
        // it is kept out of the table.
        builder.Ignore(e => e.Contato);
    }
}
