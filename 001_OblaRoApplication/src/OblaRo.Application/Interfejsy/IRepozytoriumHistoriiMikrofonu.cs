/*
 * Declares HistoriaMikrofonu storage: a synchronous add and an async lookup keyed by event and
 * participant ids.
 */
using OblaRo.Domain.Encje;

namespace OblaRo.Application.Interfejsy;

public interface IRepozytoriumHistoriiMikrofonu
{
    void Dodaj(HistoriaMikrofonu wpis);
    Task<HistoriaMikrofonu?> ZnajdzOtwartyAsync(Guid wydarzenieId, Guid uczestnikOczekujacyId, CancellationToken token = default);
}
