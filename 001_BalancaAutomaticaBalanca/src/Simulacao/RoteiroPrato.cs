/*
 * Describes what the simulated plate shows over time as an ordered list of segments, each with a
 * duration, weight and moving flag. Builder methods append and return the same instance for
 * chaining; Parado and Esbarrao reuse the last segment's weight, so call order decides their
 * weight. EstadoEm walks cumulative durations to find the active segment.
 */
using System.Collections.Generic;

namespace BalancaAutomatica.Balanca.Simulacao;

/// <summary>
/// Roteiro temporal do prato: trechos com duração, peso e indicação de movimento.
/// O roteiro pode ser repetido ciclicamente.
/// </summary>
internal sealed class RoteiroPrato
{
    private readonly List<TrechoRoteiro> _trechos = [];

    public IReadOnlyList<TrechoRoteiro> Trechos => _trechos;

    public TimeSpan Duracao { get; private set; }

    public bool Ciclico { get; private set; }

    public decimal PesoFinalKg => _trechos.Count == 0 ? 0m : _trechos[^1].PesoKg;

    public RoteiroPrato Vazio(TimeSpan duracao) => Adicionar(new TrechoRoteiro(duracao, 0m, false));

    public RoteiroPrato Estavel(decimal pesoKg, TimeSpan duracao)
        => Adicionar(new TrechoRoteiro(duracao, pesoKg, false));

    public RoteiroPrato Movimento(decimal pesoKg, TimeSpan duracao)
        => Adicionar(new TrechoRoteiro(duracao, pesoKg, true));

    public RoteiroPrato Colocar(decimal pesoKg, TimeSpan acomodacao) => Movimento(pesoKg, acomodacao);

    public RoteiroPrato Parado(TimeSpan duracao) => Estavel(PesoFinalKg, duracao);

    public RoteiroPrato Esbarrao(TimeSpan duracao) => Movimento(PesoFinalKg, duracao);

    /// <summary>Retirada do item: movimento até o prato vazio.</summary>
    public RoteiroPrato Retirar(TimeSpan movimento) => Movimento(0m, movimento);

    public RoteiroPrato Repetir()
    {
        // A positive total is required because EstadoEm takes the instant modulo Duracao, and a
        // zero divisor would fail.
        if (Duracao <= TimeSpan.Zero)
            throw new InvalidOperationException("Um roteiro cíclico precisa de ao menos um trecho com duração.");
        Ciclico = true;
        return this;
    }

    public TrechoRoteiro EstadoEm(TimeSpan instante)
    {
        if (_trechos.Count == 0) return new TrechoRoteiro(TimeSpan.Zero, 0m, false);
        if (Ciclico)
            instante = TimeSpan.FromTicks(instante.Ticks % Duracao.Ticks);

        var limite = TimeSpan.Zero;
        foreach (var trecho in _trechos)
        {
            limite += trecho.Duracao;
            // Zero-length segments never match here, because the limit does not grow past them.
            if (instante < limite) return trecho;
        }
        // Past the end of a non-cyclic script, the last segment holds indefinitely.
        return _trechos[^1];
    }

    private RoteiroPrato Adicionar(TrechoRoteiro trecho)
    {
        // Negative durations are rejected; zero is allowed.
        ArgumentOutOfRangeException.ThrowIfLessThan(trecho.Duracao, TimeSpan.Zero, nameof(trecho));
        _trechos.Add(trecho);
        Duracao += trecho.Duracao;
        return this;
    }
}
