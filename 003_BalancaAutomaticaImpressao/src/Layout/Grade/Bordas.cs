namespace BalancaAutomatica.Impressao.Layout.Grade;

// Caracteres usados ao desenhar as bordas de uma célula de uma grade. Cada lado pode
// receber um caractere diferente, e cada quina pode ser completada por um caractere próprio.
// Quando nulo, o lado ou a quina fica em branco.
internal sealed class Bordas
{
    /// <summary>
    /// Default characters used by Todas.
    /// </summary>
    public const char Vertical = '|';
    public const char Horizontal = '-';
    public const char Cruzamento = '+';

    public char? Esquerda { get; set; }

    public char? Topo { get; set; }

    public char? Direita { get; set; }

    public char? Base { get; set; }

    public char? SuperiorEsquerda { get; set; }

    public char? SuperiorDireita { get; set; }

    public char? InferiorDireita { get; set; }

    public char? InferiorEsquerda { get; set; }

    // Todas as bordas desenhadas com os caracteres padrão.
    public static Bordas Todas()
    {
        return new Bordas
        {
            Esquerda = Vertical,
            Topo = Horizontal,
            Direita = Vertical,
            Base = Horizontal,
            SuperiorEsquerda = Cruzamento,
            SuperiorDireita = Cruzamento,
            InferiorDireita = Cruzamento,
            InferiorEsquerda = Cruzamento,
        };
    }

    /// <summary>
    /// A cell with no sides or corners; it adds no border positions to the grid.
    /// </summary>
    public static Bordas Nenhuma()
    {
        return new Bordas();
    }

    /// <summary>
    /// Shallow copy; with only char? properties the copy is independent of the original.
    /// </summary>
    public Bordas Copiar()
    {
        return (Bordas)MemberwiseClone();
    }

    // Aplica, de uma vez, os oito lados e quinas de uma célula.
    public void Definir(
        char? esquerda,
        char? topo,
        char? direita,
        char? @base,
        char? superiorEsquerda,
        char? superiorDireita,
        char? inferiorDireita,
        char? inferiorEsquerda)
    {
        Esquerda = esquerda;
        Topo = topo;
        Direita = direita;
        Base = @base;
        SuperiorEsquerda = superiorEsquerda;
        SuperiorDireita = superiorDireita;
        InferiorDireita = inferiorDireita;
        InferiorEsquerda = inferiorEsquerda;
    }
}
