using System.Collections.Generic;

namespace BalancaAutomatica.Core.Dados;

/// <summary>
/// Descreve o pacote padrão de templates.
/// O conteúdo é retornado como dados tipados para popular o banco de dados.
/// </summary>
public sealed record SementesTemplates(
    IReadOnlyList<(string Titulo, string Template)> ModelosComanda,
    IReadOnlyList<(string Titulo, int Ordem, string Template)> ComplementosComanda);
