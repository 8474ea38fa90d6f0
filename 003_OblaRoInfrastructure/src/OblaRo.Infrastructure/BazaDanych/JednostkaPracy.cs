/*
 * Commits pending changes by passing the call straight to the EF Core context's SaveChangesAsync.
 * The returned task carries the number of affected rows that EF Core reports, and the cancellation
 * token is forwarded unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using OblaRo.Application.Interfejsy;

namespace OblaRo.Infrastructure.BazaDanych;

/// <summary>
/// Implementacja <see cref="IJednostkaPracy"/> delegujaca do <see cref="KontekstBazyDanych.SaveChangesAsync(System.Threading.CancellationToken)"/>.
/// </summary>
public class JednostkaPracy : IJednostkaPracy
{
    private readonly KontekstBazyDanych _kontekst;

    public JednostkaPracy(KontekstBazyDanych kontekst)
    {
        _kontekst = kontekst;
    }

    public Task<int> ZapiszZmianyAsync(CancellationToken token = default)
        => _kontekst.SaveChangesAsync(token);
}
