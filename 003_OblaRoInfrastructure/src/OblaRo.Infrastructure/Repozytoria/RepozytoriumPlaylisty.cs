/*
 * Reads playlist positions by id or as an event's ordered list, and stages additions and removals
 * on the shared context for a later save.
 */
using Microsoft.EntityFrameworkCore;
using OblaRo.Application.Interfejsy;
using OblaRo.Domain.Encje;
using OblaRo.Infrastructure.BazaDanych;

namespace OblaRo.Infrastructure.Repozytoria;

public class RepozytoriumPlaylisty : IRepozytoriumPlaylisty
{
    private readonly KontekstBazyDanych _kontekst;

    public RepozytoriumPlaylisty(KontekstBazyDanych kontekst) => _kontekst = kontekst;

    public Task<PozycjaPlaylisty?> ZnajdzPoIdAsync(Guid pozycjaId, CancellationToken token = default)
        => _kontekst.PozycjePlaylisty.SingleOrDefaultAsync(p => p.Id == pozycjaId, token);

    /// <summary>
    /// Sorts ascending by Kolejnosc, so the lowest value comes first. An event without positions
    /// gives an empty list.
    /// </summary>
    public Task<List<PozycjaPlaylisty>> PobierzUporzadkowanaDlaWydarzeniaAsync(Guid wydarzenieId, CancellationToken token = default)
        => _kontekst.PozycjePlaylisty
            .Where(p => p.WydarzenieId == wydarzenieId)
            .OrderBy(p => p.Kolejnosc)
            .ToListAsync(token);

    public void Dodaj(PozycjaPlaylisty pozycja) => _kontekst.PozycjePlaylisty.Add(pozycja);

    /// <summary>
    /// Remove only marks the entity for deletion, and the row is deleted when the context saves.
    /// The Kolejnosc values of the remaining positions are left unchanged here.
    /// </summary>
    public void Usun(PozycjaPlaylisty pozycja) => _kontekst.PozycjePlaylisty.Remove(pozycja);
}
