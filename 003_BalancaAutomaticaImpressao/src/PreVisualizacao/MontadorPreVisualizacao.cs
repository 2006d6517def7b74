/*
 * Builds a preview page from the same print documents and ESC/POS options used for real printing.
 * Each document's blocks are walked in order, and a vertical cursor shared through EstadoMontagem
 * advances as they are placed. Each block opens a sheet band if none is open, adds concrete
 * elements (text lines, logo rasters, barcodes, cut marks, warnings) and moves the cursor by their
 * height. A total cut closes the current sheet, and Concluir adds the bottom margin and returns
 * the page. Repeated Montar calls on one instance reuse the lazily created encoder and the logo
 * cache.
 */
namespace BalancaAutomatica.Impressao.PreVisualizacao;

using System.Globalization;
using System.Text;
using BalancaAutomatica.Impressao.Documento;
using BalancaAutomatica.Impressao.EscPos;
using BalancaAutomatica.Impressao.Excecoes;

/// <summary>
/// Monta a página para o renderizador a partir dos mesmos documentos que a geração
/// ESC/POS consome, com os mesmos <see cref="OpcoesEscPos"/> do envio real,
/// de modo que a página mostrada é a que a impressora recebe.
/// </summary>
public sealed class MontadorPreVisualizacao
{
    /// <summary>Margem superior, em pontos.</summary>
    public const int MargemSuperior = 16;

    /// <summary>Margem inferior, em pontos.</summary>
    public const int MargemInferior = 24;

    /// <summary>Altura da marca de corte parcial, em pontos.</summary>
    public const int AlturaCorteParcial = MargemInferior;

    /// <summary>Distância entre duas folhas separadas por um corte total, em pontos.</summary>
    public const int EspacoEntreFolhas = 32;

    /// <summary>
    /// Gap in points placed both above and below the readable text under the bars, so it counts
    /// twice in the barcode block height.
    /// </summary>
    private const int EspacoTextoCodigoBarras = 4;

    /// <summary>
    /// O renderizador pede a página a cada pintura; a mesma imagem do logotipo não pode ser
    /// reprocessada a cada uma delas. Poucos tamanhos por vez bastam e o dicionário
    /// esvazia-se ao atingir o limite.
    /// </summary>
    private const int TamanhoCacheLogos = 8;

    /// <summary>
    /// Keyed by every input passed to ProcessadorLogo.Processar, including the dithering option.
    /// Record equality compares the image array by reference, so only the same array instance hits.
    /// </summary>
    private readonly Dictionary<ChaveLogo, RasterMonocromatico> _logos = [];
    private readonly OpcoesEscPos _opcoes;

    /// <summary>
    /// O mesmo codificador de caracteres do envio real, de modo que a página mostrada
    /// traz o texto como a impressora o recebe.
    /// </summary>
    private CodificadorEscPos? _codificador;

    /// <summary>
    /// Set when creating the encoder throws ExcecaoImpressao. Later calls then stop retrying and
    /// return text unchanged.
    /// </summary>
    private bool _codificadorIndisponivel;

    public MontadorPreVisualizacao(OpcoesEscPos? opcoes = null)
    {
        // A null argument falls back to OpcoesEscPos.Padrao.
        this._opcoes = opcoes ?? OpcoesEscPos.Padrao;
    }

    /// <summary>
    /// <paramref name="incluirRegua"/> acrescenta no início uma régua de medição,
    /// marcada como linha auxiliar.
    /// </summary>
    public PaginaPreVisualizacao Montar(IReadOnlyList<DocumentoImpressao> documentos, bool incluirRegua = false)
    {
        // A null list is treated as empty. The page then gets no elements, and Concluir returns a
        // page of zero height.
        documentos ??= Array.Empty<DocumentoImpressao>();

        // The page takes the widest document's paper width, so narrower documents are laid out
        // inside it. With no documents, 48-column metrics only size the empty page.
        int larguraPapel = documentos.Count == 0
            ? new MetricasPapel(48).LarguraPapel
            : documentos.Max(d => new MetricasPapel(d.ColunasFonteNormal).LarguraPapel);
        var estado = new EstadoMontagem(larguraPapel);

        // The ruler uses the first document's column count and is marked auxiliary. The sheet is
        // opened first so the ruler sits below the top margin.
        if (incluirRegua && documentos.Count > 0)
        {
            var metricasRegua = new MetricasPapel(documentos[0].ColunasFonteNormal);

            estado.AbrirFolha();
            AdicionarLinha(estado, metricasRegua, Regua(metricasRegua.ColunasFonteNormal), EstiloTexto.Padrao, auxiliar: true);
        }

        foreach (DocumentoImpressao documento in documentos)
        {
            // Each document keeps its own metrics, while the cursor continues across documents
            // without any gap of its own.
            var metricas = new MetricasPapel(documento.ColunasFonteNormal);

            foreach (BlocoImpressao bloco in documento.Blocos)
            {
                AdicionarBloco(estado, metricas, bloco);
            }
        }

        return estado.Concluir();
    }

    /// <summary>Régua de caracteres, para medir o papel na visualização.</summary>
    public static string Regua(int colunas)
    {
        var builder = new StringBuilder(Math.Max(0, colunas));
        for (int coluna = 1; coluna <= colunas; coluna++)
        {
            // Multiples of ten show the tens digit and multiples of five show ':'. For 12 columns
            // the result is "....:....1..", and column 100 shows '0'. Zero or negative counts give
            // an empty string.
            builder.Append(coluna % 10 == 0
                ? (coluna / 10 % 10).ToString(CultureInfo.InvariantCulture)[0]
                : coluna % 5 == 0 ? ':' : '.');
        }

        return builder.ToString();
    }

    private void AdicionarBloco(EstadoMontagem estado, MetricasPapel metricas, BlocoImpressao bloco)
    {
        // Checked before AbrirFolha so that a no-op cut never opens an empty sheet.
        if (bloco is BlocoCorte { Tipo: TipoCorte.Nenhum })
        {
            // Nada neste bloco merece uma folha só para si: ela nasceria sem nenhum desenho.
            return;
        }

        estado.AbrirFolha();

        // Any exception except OutOfMemoryException becomes a warning at the current cursor, so
        // one failing block does not stop the rest of the page. Elements added before the throw
        // remain.
        try
        {
            switch (bloco)
            {
                case BlocoTexto texto:
                    foreach (string linha in texto.Linhas)
                    {
                        // Underlined lines keep trailing spaces, which count in the element width.
                        // Other lines drop them before encoding, so the width covers only visible
                        // characters.
                        AdicionarLinha(estado, metricas, this.ComoImpresso(texto.Estilo.Sublinhado ? linha : linha.TrimEnd(' ')), texto.Estilo, auxiliar: false);
                    }
                    break;

                case BlocoLinhaEmBranco em:
                    // A blank line only moves the cursor and adds no element.
                    estado.Y += metricas.AlturaLinha(em.Tamanho);
                    break;

                case BlocoSeparador separador:
                    // A negative column count yields an empty string, which AdicionarLinha turns
                    // into a one-line advance with no element.
                    AdicionarLinha(estado, metricas, this.ComoImpresso(new string(separador.Caractere, Math.Max(0, separador.Colunas))), separador.Estilo, auxiliar: false);
                    break;

                case BlocoLogo logo:
                    AdicionarLogo(estado, metricas, logo);
                    break;

                case BlocoCodigoBarras codigo:
                    AdicionarCodigoBarras(estado, metricas, codigo);
                    break;

                case BlocoCorte corte:
                    AdicionarCorte(estado, corte.Tipo);
                    break;
            }
        }
        catch (Exception ex) when (ex is not OutOfMemoryException)
        {
            AdicionarAviso(estado, metricas, ex.Message);
        }
    }

    /// <summary>
    /// O texto como o codificador do envio real o entrega à impressora.
    /// </summary>
    private string ComoImpresso(string texto)
    {
        // O codificador é criado uma só vez; se não estiver disponível, o texto segue como está.
        if (this._codificador == null && !this._codificadorIndisponivel)
        {
            try
            {
                this._codificador = new CodificadorEscPos(this._opcoes);
            }
            catch (ExcecaoImpressao)
            {
                this._codificadorIndisponivel = true;
            }
        }

        // If there is no encoder, the input is returned unchanged.
        return this._codificador?.ComoImpresso(texto) ?? texto;
    }

    private static void AdicionarLinha(EstadoMontagem estado, MetricasPapel metricas, string texto, EstiloTexto estilo, bool auxiliar)
    {
        double larguraCaractere = metricas.LarguraCaractere(estilo.Tamanho);
        double alturaLinha = metricas.AlturaLinha(estilo.Tamanho);

        // Empty text still advances the cursor by one line height but adds no element.
        if (texto.Length > 0)
        {
            // Width is the character count times the character width; for example, 10 characters
            // at width 12 give 120.
            estado.Elementos.Add(new LinhaTextoPreVisualizacao(
                MetricasPapel.MargemLateral,
                estado.Y,
                texto.Length * larguraCaractere,
                alturaLinha,
                texto,
                larguraCaractere,
                metricas.AlturaCaractere(estilo.Tamanho),
                estilo,
                auxiliar));
        }

        estado.Y += alturaLinha;
    }

    private void AdicionarLogo(EstadoMontagem estado, MetricasPapel metricas, BlocoLogo logo)
    {
        RasterMonocromatico raster = this.Raster(logo, metricas.LarguraImprimivel);

        estado.Elementos.Add(new LogoPreVisualizacao(
            MetricasPapel.MargemLateral,
            estado.Y,
            raster.Largura,
            raster.Altura,
            raster));

        // The cursor moves past the raster plus one default line feed.
        estado.Y += raster.Altura + MetricasPapel.AvancoLinhaPadrao;
    }

    private void AdicionarCodigoBarras(EstadoMontagem estado, MetricasPapel metricas, BlocoCodigoBarras codigo)
    {
        bool[] modulos = SimbologiaCodigoBarras.Modulos(codigo.Tipo, codigo.Valor);
        int largura = SimbologiaCodigoBarras.LarguraModulo(codigo.Tipo, codigo.Valor, codigo.LarguraModulo, metricas.LarguraImprimivel);
        // An explicit block height wins; otherwise the configured height is clamped to 1..255.
        int altura = codigo.Altura ?? Math.Clamp(this._opcoes.AlturaCodigoBarras, 1, 255);

        int larguraBarras = modulos.Length * largura;
        // Deslocamento shifts the bars inside the printable width according to the alignment.
        double xBarras = MetricasPapel.MargemLateral + metricas.Deslocamento(codigo.Alinhamento, larguraBarras);

        // Barras returns runs in module units, which are scaled here. A run at module 3 with width
        // 2 and a module width of 2 lands at xBarras + 6 with width 4.
        var barras = SimbologiaCodigoBarras.Barras(modulos)
            .Select(b => new BarraCodigo(xBarras + (b.X * largura), b.Largura * largura))
            .ToList();

        double larguraCaractere = metricas.LarguraCaractere(TamanhoFonte.Pequena);
        double alturaCaractere = metricas.AlturaCaractere(TamanhoFonte.Pequena);
        // For example, bars 50 high with a character height of 24 give a block height of 50 + 4 +
        // 24 + 4 = 82.
        double alturaBloco = altura + EspacoTextoCodigoBarras + alturaCaractere + EspacoTextoCodigoBarras;

        estado.Elementos.Add(new CodigoBarrasPreVisualizacao(
            xBarras,
            estado.Y,
            larguraBarras,
            alturaBloco,
            barras,
            altura,
            SimbologiaCodigoBarras.TextoLegivel(codigo.Tipo, codigo.Valor),
            larguraCaractere,
            alturaCaractere,
            codigo.Tipo));

        estado.Y += alturaBloco + MetricasPapel.AvancoLinhaPadrao;

        // The barcode element is kept, and the warning is placed below it.
        if (larguraBarras > metricas.LarguraImprimivel)
        {
            AdicionarAviso(
                estado,
                metricas,
                $"O código de barras ({larguraBarras} pontos) é mais largo que o papel ({metricas.LarguraImprimivel} pontos) e pode não sair na impressão.");
        }
    }

    private void AdicionarCorte(EstadoMontagem estado, TipoCorte tipo)
    {
        // The feed before the cut is clamped to 0..255 default line feeds.
        estado.Y += Math.Clamp(this._opcoes.LinhasAvancoAntesDoCorte, 0, 255) * MetricasPapel.AvancoLinhaPadrao;

        if (tipo == TipoCorte.Total)
        {
            // The sheet closes at the cut line, before the gap, so the gap lies in neither sheet.
            // The next block's AbrirFolha opens a new sheet after it.
            estado.FecharFolha(estado.Y);

            estado.Elementos.Add(new CortePreVisualizacao(
                0,
                estado.Y,
                estado.LarguraPapel,
                EspacoEntreFolhas,
                tipo));

            estado.Y += EspacoEntreFolhas;
            return;
        }

        // A partial cut leaves the sheet open and only draws its mark band.
        estado.Elementos.Add(new CortePreVisualizacao(0, estado.Y, estado.LarguraPapel, AlturaCorteParcial, tipo));
        estado.Y += AlturaCorteParcial;
    }

    private static void AdicionarAviso(EstadoMontagem estado, MetricasPapel metricas, string mensagem)
    {
        // Idempotent: the warning joins the open sheet, or opens one when none is open.
        estado.AbrirFolha();

        const int Altura = 60;
        estado.Elementos.Add(new AvisoPreVisualizacao(
            MetricasPapel.MargemLateral,
            estado.Y,
            metricas.LarguraImprimivel,
            Altura,
            mensagem));

        estado.Y += Altura;
    }

    private RasterMonocromatico Raster(BlocoLogo logo, int larguraImprimivel)
    {
        var chave = new ChaveLogo(
            logo.Imagem,
            larguraImprimivel,
            logo.Largura,
            logo.Altura,
            logo.Alinhamento,
            this._opcoes.DitheringLogo);

        // Lookup and insertion take the lock separately, and Processar runs outside it. Two
        // concurrent calls with the same key may both process, and the later write is kept.
        lock (this._logos)
        {
            if (this._logos.TryGetValue(chave, out RasterMonocromatico? cacheado))
            {
                return cacheado;
            }
        }

        RasterMonocromatico raster = ProcessadorLogo.Processar(
            logo.Imagem,
            larguraImprimivel,
            logo.Largura,
            logo.Altura,
            logo.Alinhamento,
            this._opcoes.DitheringLogo);

        lock (this._logos)
        {
            // When full, the whole cache is cleared rather than evicting one entry, so a ninth
            // distinct key empties the eight held.
            if (this._logos.Count >= TamanhoCacheLogos)
            {
                this._logos.Clear();
            }

            this._logos[chave] = raster;
        }

        return raster;
    }
}
