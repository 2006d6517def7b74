using BalancaAutomatica.Impressao.Documento;
using BalancaAutomatica.Impressao.Excecoes;

namespace BalancaAutomatica.Impressao.EscPos;

/// <summary>
/// Regras das simbologias de código de barras: o que cada uma aceita, o desenho dos módulos
/// (barra = <c>true</c>), a largura do módulo que cabe no papel e o texto legível.
/// </summary>
public static class SimbologiaCodigoBarras
{
    /// <summary>Bytes que o comando GS k do Code 128 comporta: o tamanho vai num único byte.</summary>
    private const int MaximoBytesCode128 = 255;

    private const int LarguraModuloMaxima = 3;

    // EAN-13: conjuntos L (ímpar), G (par) e R dos dígitos, sete módulos cada.
    private static readonly string[] ConjuntoL =
        ["0001101", "0011001", "0010011", "0111101", "0100011", "0110001", "0101111", "0111011", "0110111", "0001011"];

    private static readonly string[] ConjuntoG =
        ["0100111", "0110011", "0011011", "0100001", "0011101", "0111001", "0000101", "0010001", "0001001", "0010111"];

    private static readonly string[] ConjuntoR =
        ["1110010", "1100110", "1101100", "1000010", "1011100", "1001110", "1010000", "1000100", "1001000", "1110100"];

    // O primeiro dígito não tem barras: escolhe a paridade (L ou G) dos seis seguintes.
    private static readonly string[] Paridades =
        ["LLLLLL", "LLGLGG", "LLGGLG", "LLGGGL", "LGLLGG", "LGGLLG", "LGGGLL", "LGLGLG", "LGLGGL", "LGGLGL"];

    // Code 128: larguras barra/espaço de cada valor, de 0 a 105; o stop tem sete elementos.
    private static readonly string[] LargurasCode128 =
    [
        "212222", "222122", "222221", "121223", "121322", "131222", "122213", "122312", "132212", "221213",
        "221312", "231212", "112232", "122132", "122231", "113222", "123122", "123221", "223211", "221132",
        "221231", "213212", "223112", "312131", "311222", "321122", "321221", "312212", "322112", "322211",
        "212123", "212321", "232121", "111323", "131123", "131321", "112313", "132113", "132311", "211313",
        "231113", "231311", "112133", "112331", "132131", "113123", "113321", "133121", "313121", "211331",
        "231131", "213113", "213311", "213131", "311123", "311321", "331121", "312113", "312311", "332111",
        "314111", "221411", "431111", "111224", "111422", "121124", "121421", "141122", "141221", "112214",
        "112412", "122114", "122411", "142112", "142211", "241211", "221114", "413111", "241112", "134111",
        "111242", "121142", "121241", "114212", "124112", "124211", "411212", "421112", "421211", "212141",
        "214121", "412121", "111143", "111341", "131141", "114113", "114311", "411113", "411311", "113141",
        "114131", "311141", "411131", "211412", "211214", "211232",
    ];

    private const int InicioB = 104;
    private const string ParadaCode128 = "2331112";

    /// <summary>Recusa, com mensagem legível, um valor que a simbologia não consegue codificar.</summary>
    public static void Validar(TipoCodigoBarras tipo, string valor)
    {
        if (string.IsNullOrEmpty(valor))
        {
            throw new ExcecaoImpressao("O código de barras está vazio.");
        }

        if (tipo == TipoCodigoBarras.Ean13)
        {
            if (valor.Length is not (12 or 13) || !valor.All(char.IsAsciiDigit))
            {
                throw new ExcecaoImpressao($"EAN-13 aceita 12 ou 13 dígitos: \"{valor}\" não serve.");
            }

            var digito = CodificadorEscPos.DigitoVerificadorEan13(valor);
            if (valor.Length == 13 && valor[12] - '0' != digito)
            {
                throw new ExcecaoImpressao($"O dígito verificador do EAN-13 \"{valor}\" deveria ser {digito}.");
            }

            return;
        }

        // Só o conjunto B (ASCII imprimível); cada "{" vai dobrado e o prefixo "{B" conta no tamanho.
        if (valor.Any(c => c is < ' ' or > '~'))
        {
            throw new ExcecaoImpressao($"Code 128 aceita só caracteres ASCII imprimíveis: \"{valor}\" não serve.");
        }

        var bytes = 2 + valor.Length + valor.Count(c => c == '{');
        if (bytes > MaximoBytesCode128)
        {
            throw new ExcecaoImpressao($"O Code 128 tem {valor.Length} caracteres, mais do que a impressora aceita.");
        }
    }

    /// <summary>Os módulos do símbolo inteiro, sem as zonas de silêncio; <c>true</c> é barra.</summary>
    public static bool[] Modulos(TipoCodigoBarras tipo, string valor)
    {
        Validar(tipo, valor);
        var modulos = new List<bool>();
        if (tipo == TipoCodigoBarras.Ean13)
        {
            var digitos = valor[..12] + CodificadorEscPos.DigitoVerificadorEan13(valor);
            var paridade = Paridades[digitos[0] - '0'];
            AdicionarPadrao(modulos, "101");
            for (var i = 1; i <= 6; i++)
            {
                var conjunto = paridade[i - 1] == 'L' ? ConjuntoL : ConjuntoG;
                AdicionarPadrao(modulos, conjunto[digitos[i] - '0']);
            }

            AdicionarPadrao(modulos, "01010");
            for (var i = 7; i <= 12; i++)
            {
                AdicionarPadrao(modulos, ConjuntoR[digitos[i] - '0']);
            }

            AdicionarPadrao(modulos, "101");
            return modulos.ToArray();
        }

        // Start B, os dados, o caractere de verificação (módulo 103, pesos pela posição) e o stop.
        var soma = InicioB;
        AdicionarLarguras(modulos, LargurasCode128[InicioB]);
        for (var i = 0; i < valor.Length; i++)
        {
            var codigo = valor[i] - ' ';
            soma += codigo * (i + 1);
            AdicionarLarguras(modulos, LargurasCode128[codigo]);
        }

        AdicionarLarguras(modulos, LargurasCode128[soma % 103]);
        AdicionarLarguras(modulos, ParadaCode128);
        return modulos.ToArray();
    }

    /// <summary>Cada sequência de barras: início e largura, em módulos.</summary>
    public static IReadOnlyList<(int X, int Largura)> Barras(bool[] modulos)
    {
        var barras = new List<(int X, int Largura)>();
        for (var i = 0; i < modulos.Length; i++)
        {
            if (!modulos[i])
            {
                continue;
            }

            var inicio = i;
            while (i + 1 < modulos.Length && modulos[i + 1])
            {
                i++;
            }

            barras.Add((inicio, i - inicio + 1));
        }

        return barras;
    }

    /// <summary>
    /// Largura do módulo, em pontos: a pedida quando informada; senão a maior de 1 a 3 cujo
    /// símbolo cabe na largura imprimível, nunca menos que 1.
    /// </summary>
    public static int LarguraModulo(TipoCodigoBarras tipo, string valor, int? larguraPedida, int larguraImprimivel)
    {
        if (larguraPedida is { } pedida)
        {
            return Math.Max(1, pedida);
        }

        var quantidade = Modulos(tipo, valor).Length;
        for (var largura = LarguraModuloMaxima; largura > 1; largura--)
        {
            if (quantidade * largura <= larguraImprimivel)
            {
                return largura;
            }
        }

        return 1;
    }

    /// <summary>O texto impresso sob as barras; o EAN-13 sai com o dígito verificador.</summary>
    public static string TextoLegivel(TipoCodigoBarras tipo, string valor)
        => tipo == TipoCodigoBarras.Ean13 && valor.Length >= 12
            ? valor[..12] + CodificadorEscPos.DigitoVerificadorEan13(valor)
            : valor;

    private static void AdicionarPadrao(List<bool> modulos, string padrao)
        => modulos.AddRange(padrao.Select(c => c == '1'));

    private static void AdicionarLarguras(List<bool> modulos, string larguras)
    {
        for (var i = 0; i < larguras.Length; i++)
        {
            // Os elementos alternam barra e espaço, começando pela barra.
            modulos.AddRange(Enumerable.Repeat(i % 2 == 0, larguras[i] - '0'));
        }
    }
}
