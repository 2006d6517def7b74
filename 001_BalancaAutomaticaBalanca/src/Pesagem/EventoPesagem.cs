namespace BalancaAutomatica.Balanca.Pesagem;

/// <summary>
/// Weights are in kilograms.
/// </summary>
public abstract record EventoPesagem(decimal PesoLiquidoKg);
