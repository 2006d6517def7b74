using BalancaAutomatica.Core.Modulos.Acesso.Entidades;
using BalancaAutomatica.Core.Modulos.Balancas.Entidades;
using BalancaAutomatica.Core.Modulos.Frases.Entidades;
using BalancaAutomatica.Core.Modulos.Implantacao.Entidades;
using System.ComponentModel.DataAnnotations.Schema;

namespace BalancaAutomatica.Core.Modulos.Geral.Entidades;

/// <summary>
/// Configuração geral do sistema: tema, inicialização, e <b>data da última pesagem</b>
/// (cifrada, contra o cliente que vira o relógio para trás).
/// </summary>
/// <remarks>
/// A data fica guardada aqui, e não num arquivo qualquer, para fazer parte do <b>backup</b>.
/// Cifrada, para que ninguém a corrija na mão. Null até a primeira pesagem.
/// </remarks>
public sealed class ConfiguracaoGeral
{
    /// <summary>Vermelho — o destaque de origem do sistema e o padrão de todo registro.</summary>
    public const string CorDestaquePadrao = "#E51400";

    // UUID v7.
    public Guid Id { get; set; } = Guid.CreateVersion7();

    /// <summary>
    /// A cor-destaque do cliente. Serve para distinguir as instalações quando a operadora
    /// precisa de suporte.
    /// </summary>
    public string CorDestaque { get; set; } = CorDestaquePadrao;

    /// <summary>Tema escuro (dark mode).</summary>
    public bool TemaEscuro { get; set; }

    /// <summary>
    /// Ativado: o valor aferido na balança é truncado (descarta as decimais em vez de
    /// arredondar), para que o arredondamento não resulte num peso maior do que o realmente pesado.
    /// </summary>
    public bool TruncarValorAferido { get; set; }

    /// <summary>Inicia com o Windows.</summary>
    public bool IniciarComWindows { get; set; } = true;

    /// <summary>
    /// Data em que a balança <b>aferiu</b> pela última vez — cifrada.
    /// Usada na detecção de retrocesso de relógio.
    /// </summary>
    public string? DataUltimaPesagemCifrada { get; set; }
}
