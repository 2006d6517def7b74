using BalancaAutomatica.Core.Modulos.Balancas.Enums;

namespace BalancaAutomatica.Core.Modulos.Balancas.Entidades;

/// <summary>
/// O que o leitor de balança precisa para abrir a porta e aferir. Um registro único do
/// banco.
/// </summary>
/// <remarks>
/// Padrão da Toledo Prix 3: 9600/8/1.
/// </remarks>
public sealed class ConfiguracaoBalanca
{
    // UUID v7.
    public Guid Id { get; set; } = Guid.CreateVersion7();

    /// <summary>O modelo da balança — padrão "toledo-prix-3".</summary>
    public string Modelo { get; set; } = "toledo-prix-3";

    /// <summary>Porta serial do Windows que a balança está conectada (ex.: COM3).</summary>
    public string Porta { get; set; } = "COM3";

    /// <summary>Taxa da serial; padrão 9600.</summary>
    public int BaudRate { get; set; } = 9600;

    /// <summary>Bits de dado do quadro; padrão 8.</summary>
    public int DataBits { get; set; } = 8;

    /// <summary>Quantidade de stop bits do quadro — padrão 1.</summary>
    public BitsParada BitsParada { get; set; } = BitsParada.Um;

    /// <summary>Paridade do quadro.</summary>
    public Paridade Paridade { get; set; }

    /// <summary>Peso do prato, descontado da leitura.</summary>
    public decimal TaraPrato { get; set; }

    /// <summary>Piso abaixo do qual a leitura vale zero.</summary>
    public decimal PesoMinimo { get; set; }

    /// <summary>Usa a balança virtual em vez da balança na porta serial.</summary>
    public bool UsarBalancaVirtual { get; set; }

    /// <summary>Leituras seguidas e iguais antes de confiar (padrão 3).</summary>
    public int QuantidadeAfericoesNecessarias { get; set; } = 3;

    /// <summary>Intervalo entre leituras de uma rodada em milissegundos (padrão 550 ms).</summary>
    public int IntervaloAfericoesMs { get; set; } = 550;
}
