using BalancaAutomatica.Core.Modulos.Balancas.Entidades;
using BalancaAutomatica.Core.Modulos.Comandas.Entidades;
using BalancaAutomatica.Core.Modulos.Empresas.Entidades;
using BalancaAutomatica.Core.Modulos.Frases.Entidades;
using BalancaAutomatica.Core.Modulos.Geral.Entidades;
using BalancaAutomatica.Core.Modulos.Impressoras.Entidades;
using BalancaAutomatica.Core.Modulos.Implantacao.Entidades;
using BalancaAutomatica.Core.Modulos.Precos.Entidades;
using BalancaAutomatica.Core.Modulos.Pesagens.Entidades;
using BalancaAutomatica.Core.Modulos.Terminais.Entidades;
using BalancaAutomatica.Core.Modulos.Menew.Entidades;
using BalancaAutomatica.Core.Modulos.Acesso.Entidades;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace BalancaAutomatica.Core.Dados;

/// <summary>Aplica migrations, semeia os padrões de primeira execução e, em desenvolvimento, o movimento fictício da tela de Relatórios.</summary>
public static class InicializadorBanco
{
    /// <param name="templates">Templates já lidos dos .repx (do servidor). Usados só para semear o que está vazio — não definem formato depois.</param>
    /// <param name="gerarPesagensFicticias">Gera o movimento fictício da tela de Relatórios, se ainda não houver pesagens.</param>
    public static async Task InicializarAsync(
        AppDbContext db,
        SementesTemplates templates,
        TimeProvider relogio,
        bool gerarPesagensFicticias = false,
        CancellationToken ct = default)
    {
        // Migrations must run before any seeding query, or the tables being checked for emptiness
        // may not exist yet.
        await db.Database.MigrateAsync(ct);

        // WAL: várias conexões abrindo o mesmo arquivo fazem leituras simultâneas com uma
        // escrita intercalada — o rollback journal (o padrão) travaria demais para isso.
        // O modo fica gravado no próprio arquivo, valendo para qualquer conexão futura.
        await db.Database.ExecuteSqlRawAsync("PRAGMA journal_mode=WAL;", ct);

        // Each seed only runs when its table has no rows, so user edits survive restarts and
        // deleting every row brings the defaults back.
        await SemearSeVazioAsync(db.Empresa, () =>
            [
                new Empresa
                {
                    Nome = "Minha empresa",
                    Endereco = "Endereço da empresa",
                    Bairro = "Bairro",
                    Cidade = "São Paulo",
                    Estado = "SP"
                }
            ], ct);

        await SemearSeVazioAsync(db.Frases, CarregarFrases, ct);
        await SemearSeVazioAsync(db.Precos, PrecosIniciais, ct);
        // If templates supplies no models, nothing is seeded here and the FirstAsync below throws
        // on a fresh database.
        await SemearSeVazioAsync(db.ModelosComanda, () =>
            templates.ModelosComanda.Select(m => new ModeloComanda { Titulo = m.Titulo, Template = m.Template }), ct);
        // Complements are seeded inactive, so none prints until the user turns it on.
        await SemearSeVazioAsync(db.ComplementosComanda, () =>
            templates.ComplementosComanda.Select(c => new ComplementoComanda { Titulo = c.Titulo, Ordem = c.Ordem, Template = c.Template, Ativo = false }), ct);
        // Salva os modelos/complementos agora, para o ModeloComandaId da configuração
        // apontar para um modelo já persistido, não um Id provisório.
        await db.SaveChangesAsync(ct);

        // A configuration that already exists keeps its chosen model. Only an empty table gets the
        // default.
        if (!await db.ConfiguracaoComanda.AnyAsync(ct))
        {
            // Ordering by Titulo makes the default model deterministic, whatever order the
            // templates arrived in.
            var modeloPadrao = await db.ModelosComanda.OrderBy(m => m.Titulo).FirstAsync(ct);
            db.ConfiguracaoComanda.Add(new ConfiguracaoComanda
            {
                ModeloComandaId = modeloPadrao.Id,
                TipoNumeracao = Modulos.Comandas.Enums.TipoNumeracao.ZeraTodoDia,
                QuantidadeLinhasEmBranco = 3,
                MensagemRodape = "Obrigado pela preferência, volte sempre!",
                ProdutosAdicionais =
                [
                    new ProdutoAdicionalComanda { Ordem = 1, Descricao = "Refrigerantes" },
                    new ProdutoAdicionalComanda { Ordem = 2, Descricao = "Sucos" },
                    new ProdutoAdicionalComanda { Ordem = 3, Descricao = "Outros" },
                ]
            });
        }

        await SemearSeVazioAsync(db.ConfiguracaoBalanca, () => [new ConfiguracaoBalanca()], ct);
        await SemearSeVazioAsync(db.ConfiguracaoImpressora, () => [new ConfiguracaoImpressora()], ct);
        await SemearSeVazioAsync(db.ConfiguracaoTerminal, () => [new ConfiguracaoTerminal()], ct);
        await SemearSeVazioAsync(db.ConfiguracaoMenew, () => [new ConfiguracaoMenew()], ct);
        await SemearSeVazioAsync(db.ConfiguracaoAcesso, () => [new ConfiguracaoAcesso()], ct);
        await SemearSeVazioAsync(db.ConfiguracaoGeral, () => [new ConfiguracaoGeral()], ct);

        // This runs after the Pesagens check is possible, but before fictitious weighings are
        // added. Only real existing sales mark the deployment as complete.
        if (!await db.ProgressoImplantacao.AnyAsync(ct))
        {
            var progresso = new ProgressoImplantacao();
            // Banco já existente (pesagens antes da tela de implantação) = já migrado.
            if (await db.Pesagens.AnyAsync(ct))
            {
                progresso.ConcluirTudo(relogio.GetLocalNow().DateTime);
            }

            db.ProgressoImplantacao.Add(progresso);
        }

        // Configurations and progress must be saved before the fictitious data, so a failure in
        // generation leaves the base seed committed.
        await db.SaveChangesAsync(ct);

        // Generation is skipped as soon as any weighing exists, so running this twice never
        // duplicates the movement.
        if (gerarPesagensFicticias && !await db.Pesagens.AnyAsync(ct))
        {
            var agora = relogio.GetLocalNow().DateTime;
            var pesagens = PesagensFicticias(agora).ToList();
            db.Pesagens.AddRange(pesagens);

            // Mantém a contagem de comandas de hoje coerente: os fictícios contam como
            // comandas emitidas hoje — o próximo número vira (maior número de hoje) + 1.
            var numerosDeHoje = pesagens
                .Where(p => p.Data.Date == agora.Date)
                .Select(p => p.Numero)
                .ToList();
            // When the generated day ends before now, or the loop stops early, today may have no
            // numbers. In that case the comanda counter is left alone.
            if (numerosDeHoje.Count > 0)
            {
                // SingleAsync: o registro lógico único já é semeado acima —
                // ausência ou vários seriam bug da leitura, não estado a adaptar.
                var configuracaoComanda = await db.ConfiguracaoComanda.SingleAsync(ct);
                configuracaoComanda.DataUltimaComanda = DateOnly.FromDateTime(agora);
                // For example, if today's fictitious comandas reached 57, the next real one
                // printed is 58.
                configuracaoComanda.NumeroProximaComanda = numerosDeHoje.Max() + 1;
            }

            await db.SaveChangesAsync(ct);
        }
    }

    private static async Task SemearSeVazioAsync<T>(DbSet<T> conjunto, Func<IEnumerable<T>> fabrica, CancellationToken ct)
        where T : class
    {
        if (!await conjunto.AnyAsync(ct))
        {
            // The factory is only invoked when the table is empty, so CarregarFrases does not read
            // the resource on later runs.
            conjunto.AddRange(fabrica());
        }
    }

    /// <summary>Frases iniciais, lidas do recurso JSON embutido no assembly.</summary>
    private static IEnumerable<Frase> CarregarFrases()
    {
        // The resource name must match the namespace and the path of the embedded file. Renaming
        // the folder makes this throw.
        using var origem = typeof(InicializadorBanco).Assembly
            .GetManifestResourceStream("BalancaAutomatica.Core.Dados.Seed.frases.json")
            ?? throw new InvalidOperationException("Recurso de frases não encontrado.");
        // A JSON "null" yields an empty list, so no phrases are seeded.
        return JsonSerializer.Deserialize<List<Frase>>(origem) ?? [];
    }

    /// <summary>Preços iniciais da primeira execução.</summary>
    private static IEnumerable<Preco> PrecosIniciais() =>
    [
        // Refeição: faixa 8h–11h a R$ 29,90/kg; fora da faixa a tarifa-base de R$ 39,90/kg.
        new Preco
        {
            // Only this price is marked Padrao. TeclaAtalho values 1, 2, 3 and 8 must stay
            // distinct.
            Titulo       = "Refeição",
            Padrao       = true,
            TeclaAtalho  = 1,
            Comum        = Valores(39.90m),
            Especial     = Valores(39.90m),
            Especial2    = Valores(39.90m),
            Horarios =
            [
                new PrecoHorario
                {
                    // Each of the three tiers gets the same hourly value, so the 8h–11h discount
                    // applies to every tier.
                    Inicio    = new TimeOnly(8, 0),
                    Fim       = new TimeOnly(11, 0),
                    Comum     = Valores(29.90m),
                    Especial  = Valores(29.90m),
                    Especial2 = Valores(29.90m),
                }
            ]
        },
        new Preco { Titulo = "Carnes",  TeclaAtalho = 2, Comum = Valores(50.00m), Especial = Valores(50.00m), Especial2 = Valores(50.00m) },
        new Preco { Titulo = "Saladas", TeclaAtalho = 3, Comum = Valores(25.00m), Especial = Valores(25.00m), Especial2 = Valores(25.00m) },
        new Preco
        {
            Titulo      = "Almoço c/ churrasco",
            Modalidade  = Modulos.Precos.Enums.ModalidadePreco.Fixo,
            TeclaAtalho = 8,
            Comum       = Valores(29.90m),
            Especial    = Valores(29.90m),
            Especial2   = Valores(29.90m),
        },
    ];

    /// <summary>
    /// Movimento fictício do último ano para a tela de Relatórios.
    /// Semente fixa (reprodutível). Mistura refeição em kg e venda avulsa, com mais
    /// comandas nos fins de semana, todas na hora do almoço.
    /// </summary>
    private static IEnumerable<Pesagem> PesagensFicticias(DateTime agora)
    {
        // The fixed seed makes the reports look the same on every development run, as long as the
        // order of the Next calls is unchanged.
        var aleatorio = new Random(42);
        // The range is 365 days back through today inclusive, which gives 366 calendar days.
        var inicio = agora.Date.AddDays(-365);

        for (var dia = inicio; dia <= agora.Date; dia = dia.AddDays(1))
        {
            var numero = 1;
            // The upper bound is exclusive. Weekends draw 60–129 comandas and weekdays 30–129.
            var comandasNoDia = aleatorio.Next(dia.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday ? 60 : 30, 130);
            // Times fall between 11:00 and 14:29. Sorting them makes the numbers ascend with the
            // time of day.
            var horarios = Enumerable.Range(0, comandasNoDia)
                .Select(_ => dia.AddHours(11).AddMinutes(aleatorio.Next(0, 210)))
                .Order()
                .ToList();

            foreach (var data in horarios)
            {
                // On the current day, no comanda is created after now. The whole sequence ends
                // there because today is the last day.
                if (data > agora) yield break;

                // About one in ten sales is the fixed price item, and the rest are sold by weight.
                if (aleatorio.Next(10) == 0)
                {
                    yield return new Pesagem
                    {
                        Data           = data,
                        Numero         = numero++,
                        Modalidade     = Modulos.Precos.Enums.ModalidadePreco.Fixo,
                        Descricao      = "Almoço c/ churrasco",
                        ValorUnitario  = 29.90m,
                        PesoAferido    = 0m,
                        Quantidade     = 1m,
                        Total          = 29.90m,
                    };
                }
                else
                {
                    // Weight falls between 0.180 and 1.080 kg, rounded to grams. For example,
                    // NextDouble 0.5 gives 0.630 kg.
                    var peso = Math.Round(0.180m + (decimal)aleatorio.NextDouble() * 0.9m, 3);
                    yield return new Pesagem
                    {
                        Data          = data,
                        Numero        = numero++,
                        Modalidade    = Modulos.Precos.Enums.ModalidadePreco.PorQuilo,
                        Descricao     = "Refeição",
                        ValorUnitario = 39.90m,
                        PesoAferido   = peso,
                        Quantidade    = peso,
                        Total         = Pesagem.CalcularTotal(39.90m, peso, false),
                    };
                }
            }
        }
    }

    internal static ValoresPreco Valores(decimal valor) => new() { Valor = valor };
}
