namespace BalancaAutomatica.Core.Modulos.Frases.Entidades;

/// <summary>
/// Uma frase do rodapé da comanda, impressa com o autor. A ausência de frases ativas
/// apaga o bloco — a expedição <b>nunca</b> falha por falta de frase.
/// </summary>
public sealed class Frase
{
    // UUID v7.
    public Guid Id { get; set; } = Guid.CreateVersion7();

    /// <summary>Inativa sai do rodapé sem ser apagada — o histórico continua referenciável.</summary>
    public bool Ativo { get; set; } = true;

    /// <summary>O texto da frase.</summary>
    public string Descricao { get; set; } = "";

    /// <summary>Quem disse.</summary>
    public string Autor { get; set; } = "";
}
