/*
 * Declares Uzytkownik storage: lookup by nick or by id, a check whether any user exists at all,
 * and a synchronous add.
 */
using OblaRo.Domain.Encje;

namespace OblaRo.Application.Interfejsy;

public interface IRepozytoriumUzytkownikow
{
    Task<Uzytkownik?> ZnajdzPoNickuAsync(string nick, CancellationToken token = default);
    Task<Uzytkownik?> ZnajdzPoIdAsync(Guid id, CancellationToken token = default);
    Task<bool> IstniejeJakikolwiekUzytkownikAsync(CancellationToken token = default);
    void Dodaj(Uzytkownik uzytkownik);
}
