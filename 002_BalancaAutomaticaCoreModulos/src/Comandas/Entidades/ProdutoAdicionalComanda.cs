namespace BalancaAutomatica.Core.Modulos.Comandas.Entidades;

/// <summary>Um produto adicional ligado à configuração da comanda.</summary>
public sealed class ProdutoAdicionalComanda
{
    // UUID v7.
    public Guid Id { get; set; } = Guid.CreateVersion7();

    /// <summary>A configuração a que o produto pertence.</summary>
    public Guid ConfiguracaoComandaId { get; set; }

    /// <summary>A descrição do produto.</summary>
    public string Descricao { get; set; } = "";

    /// <summary>A posição do produto na lista.</summary>
    public int Ordem { get; set; }

    /// <summary>O valor unitário; nulo quando não informado.</summary>
    public decimal? ValorUnitario { get; set; }
}
