/*
 * Queries stage slots per event by slot number, by occupying participant, or as the occupied set.
 * That set comes either as tracked entities or as number and nick pairs joined from waiting
 * participants. Dodaj stages a new slot on the shared context.
 */
using Microsoft.EntityFrameworkCore;
using OblaRo.Application.DTO;
using OblaRo.Application.Interfejsy;
using OblaRo.Domain.Encje;
using OblaRo.Infrastructure.BazaDanych;

namespace OblaRo.Infrastructure.Repozytoria;

public class RepozytoriumSceny : IRepozytoriumSceny
{
    private readonly KontekstBazyDanych _kontekst;

    public RepozytoriumSceny(KontekstBazyDanych kontekst) => _kontekst = kontekst;

    /// <summary>
    /// Expects at most one slot per event and number. SingleOrDefaultAsync throws if two rows
    /// match.
    /// </summary>
    public Task<SlotSceny?> ZnajdzPoNumerzeAsync(Guid wydarzenieId, int numerSlotu, CancellationToken token = default)
        => _kontekst.SlotySceny.SingleOrDefaultAsync(s => s.WydarzenieId == wydarzenieId && s.NumerSlotu == numerSlotu, token);

    /// <summary>
    /// Expects a participant to occupy at most one slot in an event. A second match makes the call
    /// throw.
    /// </summary>
    public Task<SlotSceny?> ZnajdzPoUczestnikuAsync(Guid wydarzenieId, Guid uczestnikOczekujacyId, CancellationToken token = default)
        => _kontekst.SlotySceny.SingleOrDefaultAsync(s => s.WydarzenieId == wydarzenieId && s.UczestnikOczekujacyId == uczestnikOczekujacyId, token);

    /// <summary>
    /// A slot counts as occupied when UczestnikOczekujacyId is not null.
    /// </summary>
    public Task<List<SlotSceny>> PobierzZajeteDlaWydarzeniaAsync(Guid wydarzenieId, CancellationToken token = default)
        => _kontekst.SlotySceny
            .Where(s => s.WydarzenieId == wydarzenieId && s.UczestnikOczekujacyId != null)
            .ToListAsync(token);

    /// <summary>
    /// Inner-joins each occupied slot to its waiting participant by id and projects only the slot
    /// number and nick into SlotScenyDto. A slot whose participant row is not found produces no
    /// DTO.
    /// </summary>
    public Task<List<SlotScenyDto>> PobierzZajeteZNickamiAsync(Guid wydarzenieId, CancellationToken token = default)
        => _kontekst.SlotySceny
            .Where(s => s.WydarzenieId == wydarzenieId && s.UczestnikOczekujacyId != null)
            .OrderBy(s => s.NumerSlotu)
            .Join(_kontekst.UczestnicyOczekujacy,
                slot => slot.UczestnikOczekujacyId,
                uczestnik => uczestnik.Id,
                (slot, uczestnik) => new SlotScenyDto(slot.NumerSlotu, uczestnik.Nick))
            .ToListAsync(token);

    public void Dodaj(SlotSceny slot) => _kontekst.SlotySceny.Add(slot);
}
