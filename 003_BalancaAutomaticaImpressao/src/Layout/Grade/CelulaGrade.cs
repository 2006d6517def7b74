using BalancaAutomatica.Impressao.Documento;

namespace BalancaAutomatica.Impressao.Layout.Grade;

// Uma célula da grade: dona do seu linha e coluna, do texto, do alinhamento e das bordas.
internal sealed class CelulaGrade
{
    // Coordenadas da célula no plano da grade. Partem de 0 e só podem ser definidas
    // durante a criação da célula.
    public int Linha { get; init; }

    public int Coluna { get; init; }

    public string Valor { get; set; } = string.Empty;

    public Alinhamento AlinhamentoHorizontal { get; set; }

    public AlinhamentoVertical AlinhamentoVertical { get; set; }

    public Bordas Bordas { get; set; } = Bordas.Nenhuma();

    public char? Preenchimento { get; set; }
}
