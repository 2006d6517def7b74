namespace BalancaAutomatica.Balanca.Pesagem;

/// <summary>
/// Weights are in kilograms.
/// Net weight after tare and minimum weight, never negative.
/// </summary>
public abstract record EventoPesagem(decimal PesoLiquidoKg);

public sealed record PesagemIniciada(decimal PesoLiquidoKg) : EventoPesagem(PesoLiquidoKg);

public sealed record PesoAferido(decimal PesoLiquidoKg) : EventoPesagem(PesoLiquidoKg);

public sealed record PesoEstabilizado(decimal PesoLiquidoKg) : EventoPesagem(PesoLiquidoKg);

/// <summary>
/// Always carries zero, so the status switch treats it like a zero PesoAferido.
/// </summary>
public sealed record PesoZerado() : EventoPesagem(0);
