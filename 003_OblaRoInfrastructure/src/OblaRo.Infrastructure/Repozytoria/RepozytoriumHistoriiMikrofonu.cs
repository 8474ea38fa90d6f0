/*
 * Records microphone history entries and finds the one still open for a waiting participant in an
 * event. Dodaj only stages the entry on the context.
 */
using Microsoft.EntityFrameworkCore;
using OblaRo.Application.Interfejsy;
using OblaRo.Domain.Encje;
using OblaRo.Infrastructure.BazaDanych;

namespace OblaRo.Infrastructure.Repozytoria;

public class RepozytoriumHistoriiMikrofonu : IRepozytoriumHistoriiMikrofonu
{
    private readonly KontekstBazyDanych _kontekst;

    public RepozytoriumHistoriiMikrofonu(KontekstBazyDanych kontekst) => _kontekst = kontekst;

    public void Dodaj(HistoriaMikrofonu wpis)
        => _kontekst.HistoriaMikrofonu.Add(wpis);

    /// <summary>
    /// An entry counts as open while KoniecFaktycznyUtc is null. If several entries are open, the
    /// one with the latest StartUtc is returned instead of throwing. The result is null when none
    /// is open.
    /// </summary>
    public Task<HistoriaMikrofonu?> ZnajdzOtwartyAsync(Guid wydarzenieId, Guid uczestnikOczekujacyId, CancellationToken token = default)
        => _kontekst.HistoriaMikrofonu
            .Where(h => h.WydarzenieId == wydarzenieId
                     && h.UczestnikOczekujacyId == uczestnikOczekujacyId
                     && h.KoniecFaktycznyUtc == null)
            .OrderByDescending(h => h.StartUtc)
            .FirstOrDefaultAsync(token);
}
