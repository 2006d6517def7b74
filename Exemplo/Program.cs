// Exemplo: o que o aplicativo da balança faz por um cliente, com as quatro bibliotecas juntas.
//   dotnet run --project Exemplo -- [banco.db] [--porta COM3] [--impressora NOME]
//     [--menew URL --login L --senha S --store LOJA] [--viacep URL --cep 01001-000]
using System.Globalization;
using System.IO.Ports;
using BalancaAutomatica.Balanca;
using BalancaAutomatica.Balanca.Pesagem;
using BalancaAutomatica.Balanca.Serial;
using BalancaAutomatica.Core.Dados;
using BalancaAutomatica.Core.Modulos.Balancas.Enums;
using BalancaAutomatica.Core.Modulos.Pesagens.Entidades;
using BalancaAutomatica.Core.Modulos.Precos.Entidades;
using BalancaAutomatica.Core.Modulos.Precos.Enums;
using BalancaAutomatica.Impressao;
using BalancaAutomatica.Impressao.Dados;
using BalancaAutomatica.Impressao.Dados.Comanda;
using BalancaAutomatica.Impressao.Partes;
using BalancaAutomatica.Impressao.Servico;
using BalancaAutomatica.Impressao.Templates;
using BalancaAutomatica.Integracoes;
using BalancaAutomatica.Integracoes.Cep;
using BalancaAutomatica.Integracoes.Menew;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using ImpressoraVirtual = BalancaAutomatica.Impressao.ImpressoraVirtual.ImpressoraVirtual;

// pt-BR makes the console output below use a comma decimal separator and R$ for :C2 values.
CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("pt-BR");
var opcoes = new Dictionary<string, string>();
var caminhoBanco = "balanca.db";
// Each "--name value" pair is stored without its dashes, and any other argument replaces the
// database path, with the last one winning. For example, "a.db --porta COM3" gives caminhoBanco
// "a.db" and opcoes["porta"] "COM3". A trailing "--x" with no value falls into the else branch and
// becomes the path.
for (var i = 0; i < args.Length; i++)
{
    if (args[i].StartsWith("--", StringComparison.Ordinal) && i + 1 < args.Length) opcoes[args[i][2..]] = args[++i];
    else caminhoBanco = args[i];
}

string? Opcao(string nome) => opcoes.GetValueOrDefault(nome);

using var servicos = new ServiceCollection()
    .AddLogging()
    .AddBalanca()
    .AddImpressao()
    .AddIntegracoes(o =>
    {
        // Without the option, the URL already configured in the options stays in place.
        o.MenewUrl = Opcao("menew") ?? o.MenewUrl;
        o.ViaCepUrl = Opcao("viacep") ?? o.ViaCepUrl;
    })
    .BuildServiceProvider();

// 1. O banco: migra e semeia com os modelos e complementos padrão.
await using var db = new AppDbContext(new DbContextOptionsBuilder<AppDbContext>()
    .UseSqlite($"Data Source={Path.GetFullPath(caminhoBanco)}").Options);
// The templates to seed come from TemplatesPadrao: titles and content for models, plus titles,
// order and content for complements.
await InicializadorBanco.InicializarAsync(db, new SementesTemplates(
    [.. TemplatesPadrao.ModelosComanda.Select(m => (m.Titulo, m.Conteudo))],
    [.. TemplatesPadrao.Complementos.Select(c => (c.Titulo, c.Ordem, c.Conteudo))]), TimeProvider.System);
Console.WriteLine($"1. Banco pronto em {Path.GetFullPath(caminhoBanco)}.");

// 2. A balança configurada (a virtual, salvo se uma porta for dada) até o peso estabilizar.
var configuracaoBalanca = await db.ConfiguracaoBalanca.SingleAsync();
// A --porta option overrides the stored port. Any stop-bits value not matched by the switch falls
// back to one stop bit.
var serial = new ConfiguracaoSerial(Opcao("porta") ?? configuracaoBalanca.Porta, configuracaoBalanca.BaudRate,
    (Parity)configuracaoBalanca.Paridade, configuracaoBalanca.DataBits,
    configuracaoBalanca.BitsParada switch { BitsParada.Dois => StopBits.Two, BitsParada.UmEMeio => StopBits.OnePointFive, _ => StopBits.One });
// The virtual scale is used only when no --porta option was given.
await using var balanca = servicos.GetRequiredService<IFabricaBalanca>()
    .Criar(configuracaoBalanca.Modelo, serial, usarBalancaVirtual: Opcao("porta") is null);
// The stored plate tare is set on the state machine, so the events report net weight.
var maquina = new MaquinaEstadoPesagem(OpcoesPesagem.Para(balanca.Protocolo,
    configuracaoBalanca.QuantidadeAfericoesNecessarias, configuracaoBalanca.PesoMinimo)) { TaraKg = configuracaoBalanca.TaraPrato };
Console.WriteLine($"2. Balança {balanca.Protocolo.Nome} {(Opcao("porta") is null ? "virtual" : $"em {serial}")}:");
PesoEstabilizado? estabilizado = null;
// The first reading happens with no delay. Every later one waits the configured interval, and each
// reading is fed to the machine.
for (var leituras = 0; estabilizado is null; leituras++)
{
    // Gives up after 100 readings and returns exit code 1.
    if (leituras == 100) { Console.WriteLine("   O peso não estabilizou."); return 1; }
    if (leituras > 0) await Task.Delay(configuracaoBalanca.IntervaloAfericoesMs);
    foreach (var evento in maquina.Processar(await balanca.LerAsync()))
    {
        Console.WriteLine($"   {evento.GetType().Name}: {evento.PesoLiquidoKg:0.000} kg");
        // The ??= keeps the first PesoEstabilizado, and the loop ends once it is set.
        estabilizado ??= evento as PesoEstabilizado;
    }
}

// 3. O preço padrão agora, o total, o número da comanda e a pesagem gravada.
var agora = DateTime.Now;
// The null-forgiving operator assumes the database always holds a default price.
var preco = Preco.ObterPadrao(await db.Precos.Include(p => p.Horarios).ToListAsync())!;
var valor = preco.ValorVigente(agora);
// A fixed-price item counts as one unit. Otherwise the quantity is the stable net weight in kg.
var quantidade = preco.Modalidade == ModalidadePreco.Fixo ? 1m : estabilizado.PesoLiquidoKg;
var geral = await db.ConfiguracaoGeral.SingleAsync();
var configuracaoComanda = await db.ConfiguracaoComanda.Include(c => c.ModeloComanda).Include(c => c.ProdutosAdicionais).SingleAsync();
var pesagem = new Pesagem
{
    Data = agora,
    Numero = configuracaoComanda.ReservarNumero(DateOnly.FromDateTime(agora)),
    Modalidade = preco.Modalidade,
    Descricao = preco.Titulo,
    Codigo = preco.CodigoVigente(agora, aVontade: false),
    ValorUnitario = valor,
    PesoAferido = estabilizado.PesoLiquidoKg,
    Quantidade = quantidade,
    Total = Pesagem.CalcularTotal(valor, quantidade, geral.TruncarValorAferido),
};
db.Pesagens.Add(pesagem);
// The weighing must be saved here, before the receipt is built from its stored values.
await db.SaveChangesAsync();
Console.WriteLine($"3. {preco.Titulo} a {valor:C2}: {pesagem.Quantidade:0.000} = {pesagem.Total:C2}, comanda {pesagem.Numero} gravada.");

// 4. A comanda no modelo configurado, com os complementos ativos.
var empresa = await db.Empresa.SingleAsync();
// When phrases are turned off, the list is empty, so frase stays null and the footer prints no
// phrase or author.
var frases = configuracaoComanda.ExibirFrases ? await db.Frases.Where(f => f.Ativo).ToListAsync() : [];
var frase = frases.Count > 0 ? frases[Random.Shared.Next(frases.Count)] : null;
var dados = new DadosComanda
{
    Empresa = new DadosEmpresa { Nome = empresa.Nome, Endereco = empresa.Endereco, Bairro = empresa.Bairro, Cidade = empresa.Cidade, Estado = empresa.Estado, Cep = empresa.Cep, Contato = empresa.Contato },
    Pesagem = new DadosPesagem
    {
        Numero = pesagem.Numero, Codigo = pesagem.Codigo, Data = pesagem.Data, Descricao = pesagem.Descricao,
        Modalidade = (ModalidadePesagem)pesagem.Modalidade, ValorUnitario = pesagem.ValorUnitario,
        PesoAferido = pesagem.PesoAferido, Quantidade = pesagem.Quantidade, Total = pesagem.Total,
    },
    Preco = new DadosPreco
    {
        Titulo = preco.Titulo, Modalidade = (ModalidadePesagem)preco.Modalidade, Padrao = preco.Padrao,
        UtilizarPoliticaAVontade = preco.UtilizarPoliticaAVontade, ValorVigente = valor, ValorAVontade = preco.ValorAVontadeVigente(agora),
    },
    ProdutosAdicionais = [.. configuracaoComanda.ProdutosAdicionais.OrderBy(p => p.Ordem)
        .Select(p => new DadosProdutoAdicional { Ordem = p.Ordem, Descricao = p.Descricao, ValorUnitario = p.ValorUnitario })],
    MensagemRodape = configuracaoComanda.MensagemRodape,
    Frase = frase?.Descricao,
    AutorFrase = frase?.Autor,
    LinhasEmBranco = configuracaoComanda.QuantidadeLinhasEmBranco,
};
// Only active complements are used, in their configured order, and only their template text is
// kept.
var complementos = await db.ComplementosComanda.Where(c => c.Ativo).OrderBy(c => c.Ordem).Select(c => c.Template).ToListAsync();
// ModeloComanda was loaded with Include above. The barcode type is converted by its numeric value
// between the two enums.
var partes = PartesComanda.Montar(configuracaoComanda.ModeloComanda!.Template, dados, complementos, empresa.LogoComanda,
    (BalancaAutomatica.Impressao.Documento.TipoCodigoBarras)configuracaoComanda.ModeloCodigo);
var impressora = await db.ConfiguracaoImpressora.SingleAsync();
var nomeImpressora = Opcao("impressora");
// The printer name is the --impressora option, then the stored name, then an empty string. Without
// the option, printing goes to the virtual printer.
await servicos.GetRequiredService<IServicoImpressao>().ImprimirAsync(partes,
    new BalancaAutomatica.Impressao.Configuracao.ConfiguracaoImpressora(nomeImpressora ?? impressora.NomeImpressora ?? "",
        impressora.ColunasFonteNormal, impressora.CortarPapelAoFinal, ImpressoraVirtual: nomeImpressora is null, impressora.PaginaCodigo));
if (nomeImpressora is null)
{
    // The virtual printer keeps its last print, which gives the file path and a plain-text copy
    // for the console.
    var impressa = servicos.GetRequiredService<ImpressoraVirtual>().UltimaImpressao!;
    Console.WriteLine($"4. Comanda ({configuracaoComanda.ModeloComanda.Titulo}) na impressora virtual: {impressa.CaminhoArquivo}");
    Console.Write(impressa.TextoPlano);
}
else
{
    Console.WriteLine($"4. Comanda ({configuracaoComanda.ModeloComanda.Titulo}) enviada à impressora \"{nomeImpressora}\".");
}

// 5. Opcionais: o produto na Menew e a consulta de um CEP.
if (Opcao("menew") is not null && Opcao("login") is { } login)
{
    // Sem código de balança no preço, o produto vai pela tecla de atalho do preço.
    var codigoProduto = pesagem.Codigo ?? preco.TeclaAtalho;
    await servicos.GetRequiredService<IClienteMenew>().AdicionarProdutoAsync(
        new CredenciaisMenew(login, Opcao("senha") ?? "", Opcao("store") ?? ""), pesagem.Numero, codigoProduto, pesagem.Quantidade, valor);
    Console.WriteLine($"5. Menew: produto {codigoProduto} adicionado à comanda {pesagem.Numero}.");
}

if (Opcao("viacep") is not null && Opcao("cep") is { } cep)
{
    var endereco = await servicos.GetRequiredService<IServicoCep>().ConsultarCepAsync(cep);
    // A null result means the CEP was not found.
    Console.WriteLine(endereco is null
        ? $"5. CEP {cep}: não encontrado."
        : $"5. CEP {cep}: {endereco.Endereco}, {endereco.Bairro}, {endereco.Cidade}/{endereco.Estado}.");
}

// Exit code 0 marks a full run; 1 is returned only when the weight never stabilized.
return 0;
