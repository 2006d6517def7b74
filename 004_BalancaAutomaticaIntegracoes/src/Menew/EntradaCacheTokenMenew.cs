/*
 * Record pairing a login and password with a token and its expiry.
 */
using System;

namespace BalancaAutomatica.Integracoes.Menew;

internal sealed record EntradaCacheTokenMenew(string Login, string Senha, string Token, DateTimeOffset Validade);
