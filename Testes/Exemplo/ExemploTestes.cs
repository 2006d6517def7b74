/*
 * Runs the sample program end to end in-process. Its entry point is invoked with the path of a
 * fresh database file. The test then opens that file and checks the single weighing recorded and
 * the advanced comanda number.
 */
using BalancaAutomatica.Core.Dados;
using Microsoft.EntityFrameworkCore;

namespace BalancaAutomatica.Testes.Exemplo;

public sealed class ExemploTestes : IDisposable
{
    private readonly string _pasta = Directory.CreateTempSubdirectory("balanca-exemplo-").FullName;

    [Fact]
    public async Task ExemploPesaPrecificaNumeraGravaEImprime()
    {
        var banco = Path.Combine(_pasta, "balanca.db");
        // Loads the sample assembly by name and takes its entry point.
        var principal = System.Reflection.Assembly.Load("BalancaAutomatica.Exemplo").EntryPoint!;

        // The path array is wrapped so Invoke passes it as the single string[] argument. Task.Run
        // keeps the synchronous call off the test thread, and the int result is the exit code.
        var saida = await Task.Run(() => (int)principal.Invoke(null, [new[] { banco }])!);

        Assert.Equal(0, saida);
        await using var db = new AppDbContext(new DbContextOptionsBuilder<AppDbContext>().UseSqlite($"Data Source={banco};Pooling=False").Options);
        var pesagem = await db.Pesagens.SingleAsync();
        // The program recorded comanda 1 at 0.425 kg, so the next number is 2.
        Assert.Equal((1, "Refeição", 0.425m), (pesagem.Numero, pesagem.Descricao, pesagem.PesoAferido));
        Assert.Equal(2, (await db.ConfiguracaoComanda.SingleAsync()).NumeroProximaComanda);
    }

    public void Dispose() => Directory.Delete(_pasta, recursive: true);
}
