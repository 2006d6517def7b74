/*
 * Builds the configured scale adapter: it resolves the protocol by id, then returns either the
 * simulated Prix 3 or a serial reader carrying a logger, the raw-read logging flag and the shared
 * read options.
 */
using BalancaAutomatica.Balanca.Serial;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace BalancaAutomatica.Balanca;

/// <summary>Cria o adaptador configurado. Implementação de <see cref="IFabricaBalanca"/>.</summary>
public sealed class FabricaBalanca : IFabricaBalanca
{
    private readonly ILoggerFactory _loggerFactory;
    private readonly OpcoesLeituraSerial? _opcoes;

    public FabricaBalanca(ILoggerFactory? loggerFactory = null, OpcoesLeituraSerial? opcoes = null)
    {
        // Without a logger factory, loggers come from NullLoggerFactory, so serial readers always
        // receive a non-null logger.
        _loggerFactory = loggerFactory ?? NullLoggerFactory.Instance;
        _opcoes = opcoes;
    }

    public IBalanca Criar(
        string idProtocolo,
        ConfiguracaoSerial configuracao,
        bool usarBalancaVirtual,
        bool logarLeiturasBrutas = false)
    {
        // Resolved first, so an unknown id throws ArgumentException even when the virtual scale is
        // chosen.
        var protocolo = ProtocolosBalanca.Obter(idProtocolo);
        return usarBalancaVirtual
            ? BalancaVirtual.SimularToledoPrix3(protocolo)
            : new BalancaSerial(
                protocolo,
                configuracao,
                _loggerFactory.CreateLogger<BalancaSerial>(),
                logarLeiturasBrutas,
                _opcoes);
    }
}
