namespace BalancaAutomatica.Core.Modulos.Comandas.Entidades;

/// <summary>Um complemento impresso na comanda: um título, a ordem e o template.</summary>
public sealed class ComplementoComanda
{
    // UUID v7.
    public Guid Id { get; set; } = Guid.CreateVersion7();

    /// <summary>Só os ativos são impressos.</summary>
    public bool Ativo { get; set; }

    /// <summary>O nome do complemento na lista.</summary>
    public string Titulo { get; set; } = "";

    /// <summary>A posição do complemento entre os demais.</summary>
    public int Ordem { get; set; } = 1;

    /// <summary>O template do complemento.</summary>
    public string Template { get; set; } = "";
}
