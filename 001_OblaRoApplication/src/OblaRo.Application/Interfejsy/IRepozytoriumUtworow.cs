/*
 * Declares Utwor storage: lookup by id, an unfiltered list of every Utwor, and a synchronous add.
 */
using OblaRo.Domain.Encje;

namespace OblaRo.Application.Interfejsy;

public interface IRepozytoriumUtworow
{
    Task<Utwor?> ZnajdzPoIdAsync(Guid id, CancellationToken token = default);
    Task<List<Utwor>> PobierzWszystkieAsync(CancellationToken token = default);
    void Dodaj(Utwor utwor);
}
