namespace BalancaAutomatica.Impressao.Templates;

/// <summary>
/// Complemento padrão usado quando o template da impressora não define um complemento.
/// Cada complemento vira um bloco <c>&lt;cut title="..."&gt;</c> na renderização, que o
/// <see cref="Servico.DivisorConteudoEscpos"/> converte em cartão próprio para corte parcial.
/// </summary>
/// <param name="Titulo">Título do bloco (vai no <c>cut title</c>).</param>
/// <param name="Ordem">Posição de exibição.</param>
/// <param name="Conteudo">Conteúdo XML do bloco (geralmente só linhas de texto).</param>
/// <param name="Ativo">Se ligado em <see cref="OpcoesAppImpressao.ComplementosTexto"/>.</param>
public sealed record ComplementoPadrao(string Titulo, int Ordem, string Conteudo, bool Ativo = false);
