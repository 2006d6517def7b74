using System;

namespace BalancaAutomatica.Integracoes.Menew;

/// <summary>
/// Erro de integração com o sistema Menew.
/// </summary>
public class MenewException : Exception
{
    /// <summary>
    /// Exceptions thrown before any response leave StatusHttp and Resposta null; only rejections
    /// with a body fill them.
    /// </summary>
    public MenewException() { }
    
    /// <summary>Status HTTP da resposta da Menew, quando houve resposta.</summary>
    public int? StatusHttp { get; init; }

    /// <summary>Corpo da resposta da Menew, quando houve resposta.</summary>
    public string? Resposta { get; init; }
    
    /// <inheritdoc cref="MenewException()" />
    public MenewException(string message) : base(message) { }

    /// <inheritdoc cref="MenewException()" />
    public MenewException(string message, Exception innerException) : base(message, innerException) { }
}

/// <summary>
/// Erro de autenticação no sistema Menew.
/// </summary>
public class MenewAutenticacaoException : MenewException
{
    /// <summary>
    /// Thrown only when the service answered but gave no token, telling a refused login apart from
    /// a network failure.
    /// </summary>
    public MenewAutenticacaoException() { }
    
    /// <inheritdoc cref="MenewException()" />
    public MenewAutenticacaoException(string message) : base(message) { }

    /// <inheritdoc cref="MenewException()" />
    public MenewAutenticacaoException(string message, Exception innerException) : base(message, innerException) { }
}
