using BalancaAutomatica.Core.Modulos.Comandas.Enums;
using System.Collections.Generic;

namespace BalancaAutomatica.Core.Modulos.Comandas.Entidades;

/// <summary>
/// Como as comandas são numeradas e codificadas: <c>ZeraTodoDia</c> zera a sequência no
/// primeiro uso de cada dia.
/// </summary>
public sealed class ConfiguracaoComanda
{
    public const string TemplateCodigoPadrao = "2IIIIIIQQQQQ";

    // UUID v7.
    public Guid Id { get; set; } = Guid.CreateVersion7();

    /// <summary>O modelo de etiqueta escolhido pela operadora em Configurações → Comanda.</summary>
    public Guid ModeloComandaId { get; set; }

    public ModeloComanda? ModeloComanda { get; set; }

    public TipoNumeracao TipoNumeracao { get; set; } = TipoNumeracao.ZeraTodoDia;

    /// <summary>O próximo número a emitir (reinicia no início do dia).</summary>
    public int NumeroProximaComanda { get; set; } = 1;

    /// <summary>Último dia (hora local) em que uma comanda foi impressa — dispara o zeramento.</summary>
    public DateOnly? DataUltimaComanda { get; set; }

    /// <summary>O número com que o dia começa (padrão 1).</summary>
    public int IniciarZeraTodoDia { get; set; } = 1;

    /// <summary>Imprime as frases do rodapé.</summary>
    public bool ExibirFrases { get; set; }

    /// <summary>Quantidade de linhas em branco no fim da comanda.</summary>
    public int QuantidadeLinhasEmBranco { get; set; }

    /// <summary>Mensagem impressa no rodapé da comanda.</summary>
    public string? MensagemRodape { get; set; }

    /// <summary>Imprime o código de barras na comanda.</summary>
    public bool ImprimirCodigoBarras { get; set; }

    /// <summary>O tipo do código de barras impresso.</summary>
    public TipoCodigoBarras ModeloCodigo { get; set; }

    /// <summary>
    /// Template do código de barras, lido da esquerda à direita: o dígito da posição é a
    /// <b>quantidade de dígitos</b> dos campos automáticos de cada tipo. Padrão
    /// <c>2IIIIIIQQQQQ</c>: dupla 2 + 6 dígitos do Id + 5 dígitos do QR_Id.
    /// </summary>
    public string TemplateCodigo { get; set; } = TemplateCodigoPadrao;

    /// <summary>
    /// Os produtos adicionais ligados à configuração (entidade filha, tabela
    /// <c>ProdutosAdicionaisComanda</c>).
    /// </summary>
    public List<ProdutoAdicionalComanda> ProdutosAdicionais { get; set; } = new();

    /// <summary>
    /// Reserva a próxima sequência para a comanda que está para sair. Só é chamado no
    /// momento da impressão; se o recibo for cancelado antes de imprimir, o número fica
    /// pulado — um salto na sequência, nunca erro. Aplica o zeramento do
    /// dia antes de reservar.
    /// </summary>
    public int ReservarNumero(DateOnly hoje)
    {
        // With no previous date, yesterday is assumed, so the very first call already applies the
        // day's reset.
        var ultimoDia = DataUltimaComanda ?? hoje.AddDays(-1);

        // The reset only happens on the first reservation of a new day; later calls the same day
        // keep counting.
        if (TipoNumeracao == TipoNumeracao.ZeraTodoDia && ultimoDia != hoje)
        {
            // A start of zero or negative is raised to 1.
            NumeroProximaComanda = Math.Max(1, IniciarZeraTodoDia);
        }

        // Guards against a stored value below 1, so the number handed out is always at least 1.
        var numero = Math.Max(1, NumeroProximaComanda);
        NumeroProximaComanda = numero + 1;
        // Recorded at reservation, not at printing, so a cancelled receipt still counts as the
        // day's use.
        DataUltimaComanda = hoje;
        return numero;
    }
}
