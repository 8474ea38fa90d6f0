/*
 * Declares Wydarzenie storage: fetching the latest one, lookup by id and a synchronous add; both
 * fetches may yield null.
 */
using OblaRo.Domain.Encje;

namespace OblaRo.Application.Interfejsy;

public interface IRepozytoriumWydarzen
{
    /// <summary>Najnowsze wydarzenie (impreza „dzisiejsza”).</summary>
    Task<Wydarzenie?> PobierzOstatnieAsync(CancellationToken token = default);
    Task<Wydarzenie?> ZnajdzPoIdAsync(Guid id, CancellationToken token = default);
    void Dodaj(Wydarzenie wydarzenie);
}
