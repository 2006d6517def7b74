namespace BalancaAutomatica.Core.Modulos.Comandas.Entidades;

/// <summary>
/// O modelo de etiqueta da comanda: um título curto e o template montado no dialeto do
/// roteador de impressão.
/// </summary>
public sealed class ModeloComanda
{
    // UUID v7.
    public Guid Id { get; set; } = Guid.CreateVersion7();

    /// <summary>O nome do modelo na lista de Configurações → Comanda.</summary>
    public string Titulo { get; set; } = "";

    /// <summary>O template da etiqueta, já no dialeto do roteador de impressão.</summary>
    public string Template { get; set; } = "";
}
