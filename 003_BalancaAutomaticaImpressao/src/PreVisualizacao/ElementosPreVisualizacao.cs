namespace BalancaAutomatica.Impressao.PreVisualizacao;

using BalancaAutomatica.Impressao.Documento;
using BalancaAutomatica.Impressao.EscPos;

/// <summary>Linha de texto em posição absoluta na página.</summary>
public sealed record LinhaTextoPreVisualizacao(
    double X, double Y, double Largura, double Altura,
    string Texto,
    double LarguraCaractere,
    double AlturaCaractere,
    EstiloTexto Estilo,
    bool Auxiliar = false) : ElementoPreVisualizacao(X, Y, Largura, Altura);

/// <summary>Logotipo já convertido em raster monocromático.</summary>
public sealed record LogoPreVisualizacao(
    double X, double Y, double Largura, double Altura,
    RasterMonocromatico Raster) : ElementoPreVisualizacao(X, Y, Largura, Altura);

/// <summary>Aviso no lugar de um bloco que não pôde ser montado.</summary>
public sealed record AvisoPreVisualizacao(
    double X, double Y, double Largura, double Altura,
    string Mensagem) : ElementoPreVisualizacao(X, Y, Largura, Altura);
