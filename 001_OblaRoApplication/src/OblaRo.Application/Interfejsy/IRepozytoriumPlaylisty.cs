/*
 * Declares PozycjaPlaylisty storage: lookup by id, a list per event id, and synchronous add and
 * remove methods.
 */
using OblaRo.Domain.Encje;

namespace OblaRo.Application.Interfejsy;

public interface IRepozytoriumPlaylisty
{
    Task<PozycjaPlaylisty?> ZnajdzPoIdAsync(Guid pozycjaId, CancellationToken token = default);
    Task<List<PozycjaPlaylisty>> PobierzUporzadkowanaDlaWydarzeniaAsync(Guid wydarzenieId, CancellationToken token = default);
    void Dodaj(PozycjaPlaylisty pozycja);
    void Usun(PozycjaPlaylisty pozycja);
}
