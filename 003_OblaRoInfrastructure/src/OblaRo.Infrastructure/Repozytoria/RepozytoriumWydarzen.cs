/*
 * Reads events by id or the most recently created one, and stages new events on the shared
 * context.
 */
using Microsoft.EntityFrameworkCore;
using OblaRo.Application.Interfejsy;
using OblaRo.Domain.Encje;
using OblaRo.Infrastructure.BazaDanych;

namespace OblaRo.Infrastructure.Repozytoria;

public class RepozytoriumWydarzen : IRepozytoriumWydarzen
{
    private readonly KontekstBazyDanych _kontekst;

    public RepozytoriumWydarzen(KontekstBazyDanych kontekst) => _kontekst = kontekst;

    /// <summary>
    /// The latest event is the one with the greatest UtworzoneUtc. The result is null when no
    /// events exist.
    /// </summary>
    public Task<Wydarzenie?> PobierzOstatnieAsync(CancellationToken token = default)
        => _kontekst.Wydarzenia.OrderByDescending(w => w.UtworzoneUtc).FirstOrDefaultAsync(token);

    public Task<Wydarzenie?> ZnajdzPoIdAsync(Guid id, CancellationToken token = default)
        => _kontekst.Wydarzenia.SingleOrDefaultAsync(w => w.Id == id, token);

    public void Dodaj(Wydarzenie wydarzenie)
        => _kontekst.Wydarzenia.Add(wydarzenie);
}
