/*
 * Immutable address value holding CEP, street, district, city and state.
 */
namespace BalancaAutomatica.Integracoes.Cep;

public sealed record EnderecoCep(string Cep, string Logradouro, string Bairro, string Cidade, string Uf);
