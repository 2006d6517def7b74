/*
 * Holds one terminal's display and audio settings: the phrases shown at the start, during weighing
 * and at the end, the terminal model, the voice, optional custom audio files, how the total is
 * shown, window mode and a logo. All defaults are set on construction.
 */
using BalancaAutomatica.Core.Modulos.Terminais.Enums;

namespace BalancaAutomatica.Core.Modulos.Terminais.Entidades;

public sealed class ConfiguracaoTerminal
{
    public Guid Id { get; set; } = Guid.CreateVersion7();

    public string FraseInicial { get; set; } = "Coloque o prato";

    public string FrasePesagem { get; set; } = "Por favor, aguarde...";

    public string FraseFinal { get; set; } = "Retire o prato e tenha uma ótima refeição.";

    public ModeloTerminal ModeloTerminal { get; set; } = ModeloTerminal.Modelo4;

    public bool HabilitarAudio { get; set; } = true;

    public Voz Voz { get; set; } = Voz.Feminina01;

    public bool UsarAudioPesagemCustomizado { get; set; }

    /// <summary>
    /// Stored with at most 260 characters, per the mapping.
    /// </summary>
    public string? ArquivoAudioPesagemCustomizado { get; set; }

    public bool UsarAudioFinalCustomizado { get; set; }

    public string? ArquivoAudioFinalCustomizado { get; set; }

    public InformacaoTotalPesagem InformacaoTotalPesagem { get; set; }
        = InformacaoTotalPesagem.ExibirValorDoAVontade;

    public bool ModoJanela { get; set; }

    /// <summary>
    /// Raw image bytes; null when no logo is stored.
    /// </summary>
    public byte[]? Logo { get; set; }
}
