/*
 * Declares chat storage: participant and message lookups by id, one sender's latest message, and a
 * per-event history with an int count; the two add methods are synchronous and return nothing.
 */
using OblaRo.Domain.Encje;

namespace OblaRo.Application.Interfejsy;

public interface IRepozytoriumCzatu
{
    Task<UczestnikCzatu?> ZnajdzUczestnikaPoIdAsync(Guid id, CancellationToken token = default);
    void DodajUczestnika(UczestnikCzatu uczestnik);
    void DodajWiadomosc(WiadomoscCzatu wiadomosc);
    Task<WiadomoscCzatu?> PobierzOstatniaWiadomoscUczestnikaAsync(Guid nadawcaTozsamoscId, CancellationToken token = default);
    Task<List<WiadomoscCzatu>> PobierzHistorieAsync(Guid wydarzenieId, int liczbaWiadomosci, CancellationToken token = default);
    Task<WiadomoscCzatu?> ZnajdzWiadomoscPoIdAsync(Guid id, CancellationToken token = default);
}
