using BalancaAutomatica.Impressao.Configuracao;
using BalancaAutomatica.Impressao.Documento;
using BalancaAutomatica.Impressao.EscPos;
using BalancaAutomatica.Impressao.Layout;
using BalancaAutomatica.Impressao.Partes;
using BalancaAutomatica.Impressao.Spooler;
using BalancaAutomatica.Impressao.Templates;

namespace BalancaAutomatica.Impressao.Servico;

/// <summary>
/// Renderiza as partes (Scriban → HTML → documento), codifica em ESC/POS e entrega à impressora
/// virtual ou ao spooler do sistema.
/// </summary>
public sealed class ServicoImpressao(
    OpcoesImpressao opcoes,
    ImpressoraVirtual.ImpressoraVirtual impressoraVirtual,
    ISpoolerImpressao spooler) : IServicoImpressao
{
    public DocumentoImpressao Renderizar(ParteImpressao parte, int colunasFonteNormal)
    {
        ArgumentNullException.ThrowIfNull(parte);
        var html = RenderizadorTemplate.Renderizar(parte.Template, parte.Dados);
        var documento = MotorLayout.Montar(html, colunasFonteNormal, parte.Logo, parte.TipoCodigoBarras);
        return parte.CorteAposParte == TipoCorte.Nenhum
            ? documento
            : ComCorte(documento, parte.CorteAposParte);
    }

    public async Task ImprimirAsync(
        IReadOnlyList<ParteImpressao> partes,
        ConfiguracaoImpressora configuracao,
        CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(partes);
        ArgumentNullException.ThrowIfNull(configuracao);

        var documentos = partes.Select(p => Renderizar(p, configuracao.ColunasFonteNormal)).ToList();
        // O corte do fim vem depois da última parte, além do corte que ela já tenha.
        if (configuracao.CortarPapelAoFinal && documentos.Count > 0)
        {
            documentos[^1] = ComCorte(documentos[^1], TipoCorte.Total);
        }

        var codificador = new CodificadorEscPos(new OpcoesEscPos(
            configuracao.PaginaCodigo,
            opcoes.LinhasAvancoAntesDoCorte,
            opcoes.AlturaCodigoBarras,
            opcoes.DitheringLogo));
        var bytes = codificador.Codificar(documentos);

        if (configuracao.ImpressoraVirtual)
        {
            impressoraVirtual.Imprimir(documentos, bytes);
            return;
        }

        // O spooler bloqueia enquanto a impressora recebe os bytes: fora da thread de quem chamou.
        await Task.Run(() => spooler.Enviar(configuracao.NomeImpressora, opcoes.NomeDocumentoSpooler, bytes), ct)
            .ConfigureAwait(false);
    }

    public IReadOnlyList<string> ImpressorasInstaladas() => spooler.ListarImpressoras();

    private static DocumentoImpressao ComCorte(DocumentoImpressao documento, TipoCorte corte)
        => new(documento.ColunasFonteNormal, [.. documento.Blocos, new BlocoCorte(corte)]);
}
