// Stand-in da Menew (JSON-RPC 2.0 em POST /) e do ViaCEP (GET /ws/{cep}/json/), serviços da internet
// que esta máquina não alcança. Escuta só em 127.0.0.1, na porta dada ao iniciar:
//   dotnet run --project stubs/ServidorIntegracoes -- --porta 5055 --login caixa --senha segredo --store loja-1
// O login confere login e senha dados ao iniciar e emite um token novo; adicionar produto confere o
// token e a loja, guarda o produto na sua comanda e o mostra no console. Os endereços vêm de enderecos.json.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

var opcoes = new Dictionary<string, string> { ["porta"] = "5055", ["login"] = "caixa", ["senha"] = "segredo", ["store"] = "loja-1" };
for (var i = 0; i + 1 < args.Length; i += 2)
    opcoes[args[i].TrimStart('-')] = args[i + 1];

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.UseUrls($"http://127.0.0.1:{opcoes["porta"]}");
var app = builder.Build();

var enderecos = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "enderecos.json")))!["enderecos"]!.AsArray()
    .Select(e => e!.AsObject())
    .ToDictionary(e => new string(e["cep"]!.GetValue<string>().Where(char.IsAsciiDigit).ToArray()));
var tokens = new ConcurrentDictionary<string, bool>();
var comandas = new ConcurrentDictionary<int, ConcurrentQueue<JsonNode>>();

app.MapGet("/ws/{cep}/json/", (string cep) =>
{
    if (cep.Length != 8 || !cep.All(char.IsAsciiDigit))
        return Results.BadRequest();
    return enderecos.TryGetValue(cep, out var endereco)
        ? Results.Content(endereco.ToJsonString(), "application/json")
        : Results.Content("""{"erro": "true"}""", "application/json");
});

app.MapPost("/", async (HttpRequest requisicao) =>
{
    var chamada = await JsonNode.ParseAsync(requisicao.Body);
    var id = chamada?["id"]?.DeepClone();
    var parametros = chamada?["params"];
    JsonObject Resposta(string campo, JsonNode? valor) => new() { ["jsonrpc"] = "2.0", [campo] = valor, ["id"] = id };
    JsonObject Erro(string mensagem, string codigo) => Resposta("error", new JsonObject { ["message"] = mensagem, ["cod"] = codigo });

    switch (chamada?["method"]?.GetValue<string>())
    {
        case "login":
            if (parametros?["login"]?.GetValue<string>() != opcoes["login"] || parametros?["password"]?.GetValue<string>() != opcoes["senha"])
                return Results.Json(Resposta("error", "Login ou senha inválidos."));
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = true;
            return Results.Json(Resposta("result", token));

        case "adicionarProduto":
            if (!tokens.ContainsKey(parametros?["token"]?.GetValue<string>() ?? ""))
                return Results.Json(Erro("Token inválido ou vencido.", "401"));
            if (parametros?["store"]?.GetValue<string>() != opcoes["store"])
                return Results.Json(Erro("Loja desconhecida.", "404"));
            var comanda = parametros["comanda"]!.GetValue<int>();
            comandas.GetOrAdd(comanda, _ => new()).Enqueue(parametros.DeepClone());
            Console.WriteLine($"Comanda {comanda}: produto {parametros["produto"]}, quantidade {parametros["quantidade"]}, valor unitário {parametros["valorUnitario"]} ({comandas[comanda].Count} produto(s) na comanda)");
            return Results.Json(Resposta("result", new JsonObject { ["cod"] = "200" }));

        default:
            return Results.Json(Erro("Método desconhecido.", "400"));
    }
});

Console.WriteLine($"Stand-in da Menew e do ViaCEP em http://127.0.0.1:{opcoes["porta"]}/");
app.Run();
