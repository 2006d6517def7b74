using BalancaAutomatica.Core.Modulos.Precos.Enums;

namespace BalancaAutomatica.Core.Modulos.Precos.Entidades;

public sealed class PrecoHorario
{
    public Guid Id { get; set; } = Guid.CreateVersion7();

    public Guid PrecoId { get; set; }

    /// <summary>
    /// The default slot is 08:00 to 11:00. Both ends are inclusive, so a slot starting at 11:00
    /// overlaps this one at that minute.
    /// </summary>
    public TimeOnly Inicio { get; set; } = new(8, 0);

    public TimeOnly Fim { get; set; } = new(11, 0);

    public ValoresPreco Comum { get; set; } = new();

    public ValoresPreco Especial { get; set; } = new();

    public ValoresPreco Especial2 { get; set; } = new();

    /// <summary>Se este horário se aplica à hora informada (início e fim inclusivos).</summary>
    public bool Contem(TimeOnly hora) => hora >= Inicio && hora <= Fim;

    /// <summary>Valores deste horário de um tipo de preço.</summary>
    public ValoresPreco Valores(TipoPreco tipo) => tipo switch
    {
        TipoPreco.Especial => Especial,
        TipoPreco.Especial2 => Especial2,
        _ => Comum,
    };
}
