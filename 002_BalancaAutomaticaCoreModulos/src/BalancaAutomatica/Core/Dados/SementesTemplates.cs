using System.Collections.Generic;

namespace BalancaAutomatica.Core.Dados;

/// <summary>
/// Descreve o pacote padrão de templates.
/// O conteúdo é retornado como dados tipados para popular o banco de dados.
/// </summary>
public sealed record SementesTemplates(
    IReadOnlyList<(string Nome, string Conteudo)> ModelosComanda,
    IReadOnlyList<(string Nome, int Ordem, string Conteudo)> ComplementosComanda);
