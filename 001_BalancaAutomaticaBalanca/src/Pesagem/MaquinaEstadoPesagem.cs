namespace BalancaAutomatica.Balanca.Pesagem;

/// <summary>
/// Transforma leituras continuas da balanca em eventos de pesagem.
/// Ela existe fora do worker de polling para ser testavel sem porta serial.
/// </summary>
public sealed class MaquinaEstadoPesagem
{
    /// <summary>
    /// Consecutive readings within tolerance of the reference; resets to 1 on a change and to 0
    /// when the sequence breaks.
    /// </summary>
    private int _leiturasIguais;

    public MaquinaEstadoPesagem(OpcoesPesagem opcoes)
    {
        ArgumentNullException.ThrowIfNull(opcoes);
        // At least one matching reading is needed; with 1, any nonzero reading within tolerance of
        // a nonzero reference stabilizes at once.
        ArgumentOutOfRangeException.ThrowIfLessThan(opcoes.LeiturasIguaisNecessarias, 1);
        ArgumentOutOfRangeException.ThrowIfNegative(opcoes.PesoMinimoKg);
        ArgumentOutOfRangeException.ThrowIfNegative(opcoes.ToleranciaKg);

        Opcoes = opcoes;
    }

    public OpcoesPesagem Opcoes { get; }

    public decimal TaraKg { get; set; }

    public bool Estabilizado { get; private set; }

    public StatusPesagem Status { get; private set; } = StatusPesagem.Aguardando;

    public decimal? PesoReferenciaKg { get; private set; }

    public decimal CalcularPesoLiquido(decimal pesoBrutoKg)
    {
        // Gross below the minimum counts as zero, so scale noise near empty never starts a
        // weighing. Example: minimum 50, gross 40 gives 0; gross 120 with tare 30 gives 90.
        var brutoConsiderado = pesoBrutoKg >= Opcoes.PesoMinimoKg ? Math.Max(pesoBrutoKg, 0m) : 0m;
        // Clamped at zero so a tare larger than the gross never yields a negative net.
        return Math.Max(brutoConsiderado - TaraKg, 0m);
    }

    public IReadOnlyList<EventoPesagem> Processar(LeituraBalanca? leitura)
    {
        // Ausencia temporaria de resposta tambem zera a contagem: um frame
        // corrompido entre duas leituras iguais nao pode ser reaproveitado.
        if (leitura is null)
        {
            ZerarContagem();
            return [];
        }

        // Sobrecarga tambem quebra a sequencia, mas o evento fica para o
        // runtime decidir como reportar/limpar hardware.
        if (leitura.Sobrecarga)
        {
            ReiniciarContagemSemPeso();
            return [];
        }

        var pesoLiquido = CalcularPesoLiquido(leitura.PesoBrutoKg);
        // A null reference means no valid reading since the last reset, so no zero or start
        // transition can be judged yet.
        if (PesoReferenciaKg is not decimal pesoReferencia)
        {
            // Primeira leitura valida apenas define a base de comparacao.
            PesoReferenciaKg = pesoLiquido;
            return [];
        }

        // Once stable, readings within tolerance emit nothing, so PesoEstabilizado is reported
        // once per weighing.
        if (Estabilizado && Igual(pesoLiquido, pesoReferencia))
        {
            return [];
        }

        if (Estabilizado && leitura.Instavel)
        {
            if (Opcoes.IgnorarInstavelAposEstabilizar)
            {
                return [];
            }

            // Dropping the reference makes the next valid reading only a new base again.
            ZerarContagem();
            return Emitir([new PesagemIniciada(pesoLiquido)]);
        }

        if (leitura.PesoDesconhecido)
        {
            // Status de contagem/unidade errada nao deve virar peso zero:
            // seria interpretado como "veiculo saiu da balanca".
            ReiniciarContagemSemPeso();
            return [];
        }

        var eventos = new List<EventoPesagem> { new PesoAferido(pesoLiquido) };
        // Zero and start are detected against the previous net, so each fires only on the
        // transition, not on every reading.
        if (pesoLiquido == 0 && pesoReferencia != 0)
        {
            eventos.Add(new PesoZerado());
        }

        if (pesoLiquido != 0 && pesoReferencia == 0)
        {
            eventos.Add(new PesagemIniciada(pesoLiquido));
        }

        // Zero readings never count as matching, so an empty scale never stabilizes. Example:
        // required 3, readings 100, 100.004, 100.002 give counts 1, 2, 3 and stabilize on the
        // third.
        _leiturasIguais = pesoLiquido == 0 ? 0 : Igual(pesoLiquido, pesoReferencia) ? _leiturasIguais + 1 : 1;
        Estabilizado = _leiturasIguais >= Opcoes.LeiturasIguaisNecessarias;
        if (Estabilizado)
        {
            eventos.Add(new PesoEstabilizado(pesoLiquido));
        }

        // Reference follows the latest reading, so slow drift within tolerance per step can keep
        // the count growing.
        PesoReferenciaKg = pesoLiquido;
        return Emitir(eventos);
    }

    public void Reiniciar()
    {
        ZerarContagem();
        // Status is reset here because ZerarContagem alone leaves it unchanged.
        Status = StatusPesagem.Aguardando;
    }

    private void ReiniciarContagemSemPeso()
    {
        // Keeps the reference so the next valid reading is still compared against the last known
        // weight.
        _leiturasIguais = 0;
        Estabilizado = false;
    }

    private void ZerarContagem()
    {
        PesoReferenciaKg = null;
        _leiturasIguais = 0;
        Estabilizado = false;
    }

    private bool Igual(decimal peso, decimal referencia) =>
        Math.Abs(peso - referencia) <= Opcoes.ToleranciaKg;

    private List<EventoPesagem> Emitir(List<EventoPesagem> eventos)
    {
        // O status e derivado dos eventos emitidos, assim consumidores podem
        // usar qualquer um dos dois e continuar coerentes.
        foreach (var evento in eventos)
        {
            // Events are applied in order, so the last one in the list decides the status.
            Status = evento switch
            {
                PesoAferido { PesoLiquidoKg: 0 } or PesoZerado => StatusPesagem.Aguardando,
                PesagemIniciada => StatusPesagem.Estabilizando,
                PesoEstabilizado => StatusPesagem.Estabilizado,
                _ => Status
            };
        }

        return eventos;
    }
}
