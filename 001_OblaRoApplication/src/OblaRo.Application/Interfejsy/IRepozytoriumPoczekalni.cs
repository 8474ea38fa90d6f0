/*
 * Declares UczestnikOczekujacy storage: lookup by id, a list per event id, and a synchronous add.
 */
using OblaRo.Domain.Encje;

namespace OblaRo.Application.Interfejsy;

public interface IRepozytoriumPoczekalni
{
    Task<UczestnikOczekujacy?> ZnajdzPoIdAsync(Guid id, CancellationToken token = default);
    Task<List<UczestnikOczekujacy>> PobierzOczekujacychDlaWydarzeniaAsync(Guid wydarzenieId, CancellationToken token = default);
    void Dodaj(UczestnikOczekujacy uczestnik);
}
