namespace BalancaAutomatica.Impressao.Excecoes;

/// <summary>
/// Falha de template com posição (linha/coluna) no código-fonte do template.
/// </summary>
public sealed record ErroTemplate(int? Linha, int? Coluna, string Mensagem)
{
    /// <summary>
    /// Coluna is printed only when Linha is present. An error without a line shows just the
    /// message.
    /// </summary>
    public override string ToString() =>
        Linha is null ? Mensagem : $"Linha {Linha}, coluna {Coluna}: {Mensagem}";
}

/// <summary>
/// Base das exceções das bibliotecas de impressão (também usada pela impressora virtual).
/// </summary>
public class ExcecaoImpressao : Exception
{
    public ExcecaoImpressao(string mensagem) : base(mensagem)
    {
    }

    public ExcecaoImpressao(string mensagem, Exception interna) : base(mensagem, interna)
    {
    }
}

public sealed class ExcecaoTemplate : ExcecaoImpressao
{
    public ExcecaoTemplate(IReadOnlyList<ErroTemplate> erros, Exception? interna = null)
        : base(MontarMensagem(erros), interna)
    {
        Erros = erros;
    }

    public IReadOnlyList<ErroTemplate> Erros { get; }

    /// <summary>
    /// When there are several errors, Linha and Coluna reflect only the first one.
    /// </summary>
    public int? Linha => Erros.Count > 0 ? Erros[0].Linha : null;

    public int? Coluna => Erros.Count > 0 ? Erros[0].Coluna : null;

    /// <summary>
    /// With two errors, the message has a header line followed by one line per error, each
    /// formatted by ErroTemplate.ToString.
    /// </summary>
    private static string MontarMensagem(IReadOnlyList<ErroTemplate> erros) => erros.Count switch
    {
        0 => "Erro no template.",
        1 => $"Erro no template: {erros[0]}",
        _ => "Erros no template:" + Environment.NewLine + string.Join(Environment.NewLine, erros),
    };
}
