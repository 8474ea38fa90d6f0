/*
 * Reads songs by id or as the full title-sorted list, and stages new songs on the shared context.
 */
using Microsoft.EntityFrameworkCore;
using OblaRo.Application.Interfejsy;
using OblaRo.Domain.Encje;
using OblaRo.Infrastructure.BazaDanych;

namespace OblaRo.Infrastructure.Repozytoria;

public class RepozytoriumUtworow : IRepozytoriumUtworow
{
    private readonly KontekstBazyDanych _kontekst;

    public RepozytoriumUtworow(KontekstBazyDanych kontekst) => _kontekst = kontekst;

    public Task<Utwor?> ZnajdzPoIdAsync(Guid id, CancellationToken token = default)
        => _kontekst.Utwory.SingleOrDefaultAsync(u => u.Id == id, token);

    /// <summary>
    /// Returns every song with no filtering or paging, sorted by title in the database.
    /// </summary>
    public Task<List<Utwor>> PobierzWszystkieAsync(CancellationToken token = default)
        => _kontekst.Utwory.OrderBy(u => u.Tytul).ToListAsync(token);

    public void Dodaj(Utwor utwor) => _kontekst.Utwory.Add(utwor);
}
