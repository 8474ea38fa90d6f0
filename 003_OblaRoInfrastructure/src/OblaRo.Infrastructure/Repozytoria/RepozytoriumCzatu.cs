/*
 * Reads and stages chat participants and messages through the shared database context. The Dodaj*
 * methods only add entities to the context's change tracker, so nothing reaches the database until
 * SaveChanges runs on that same context. The lookups by Id use SingleOrDefaultAsync, which returns
 * null when nothing matches and throws if the key is duplicated.
 */
using Microsoft.EntityFrameworkCore;
using OblaRo.Application.Interfejsy;
using OblaRo.Domain.Encje;
using OblaRo.Infrastructure.BazaDanych;

namespace OblaRo.Infrastructure.Repozytoria;

public class RepozytoriumCzatu : IRepozytoriumCzatu
{
    private readonly KontekstBazyDanych _kontekst;

    public RepozytoriumCzatu(KontekstBazyDanych kontekst) => _kontekst = kontekst;

    public Task<UczestnikCzatu?> ZnajdzUczestnikaPoIdAsync(Guid id, CancellationToken token = default)
        => _kontekst.UczestnicyCzatu.SingleOrDefaultAsync(u => u.Id == id, token);

    public void DodajUczestnika(UczestnikCzatu uczestnik)
        => _kontekst.UczestnicyCzatu.Add(uczestnik);

    public void DodajWiadomosc(WiadomoscCzatu wiadomosc)
        => _kontekst.WiadomosciCzatu.Add(wiadomosc);

    /// <summary>
    /// Looks across all events and includes messages marked Usunieta. If the sender has no
    /// messages, the result is null.
    /// </summary>
    public Task<WiadomoscCzatu?> PobierzOstatniaWiadomoscUczestnikaAsync(Guid nadawcaTozsamoscId, CancellationToken token = default)
        => _kontekst.WiadomosciCzatu
            .Where(w => w.NadawcaTozsamoscId == nadawcaTozsamoscId)
            .OrderByDescending(w => w.WyslanoUtc)
            .FirstOrDefaultAsync(token);

    public async Task<List<WiadomoscCzatu>> PobierzHistorieAsync(Guid wydarzenieId, int liczbaWiadomosci, CancellationToken token = default)
    {
        // Zwraca chronologicznie (od najstarszych) z najwyżej `liczbaWiadomosci` najnowszych wpisów.
        var wiadomosci = await _kontekst.WiadomosciCzatu
            .Where(w => w.WydarzenieId == wydarzenieId && !w.Usunieta)
            .OrderByDescending(w => w.WyslanoUtc)
            .Take(liczbaWiadomosci)
            .ToListAsync(token);
        // The query sorts newest-first so that Take keeps the newest rows, and Reverse then turns
        // them back to oldest-first. For example, with messages at 10:00, 10:01 and 10:02 and a
        // count of 2, the query returns 10:02 and 10:01, and the method returns 10:01 then 10:02.
        wiadomosci.Reverse();
        return wiadomosci;
    }

    public Task<WiadomoscCzatu?> ZnajdzWiadomoscPoIdAsync(Guid id, CancellationToken token = default)
        => _kontekst.WiadomosciCzatu.SingleOrDefaultAsync(w => w.Id == id, token);
}
