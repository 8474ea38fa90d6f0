/*
 * Reads waiting participants one at a time or as an event's queue of those still waiting, and
 * stages new participants on the shared context.
 */
using Microsoft.EntityFrameworkCore;
using OblaRo.Application.Interfejsy;
using OblaRo.Domain.Encje;
using OblaRo.Domain.Enumy;
using OblaRo.Infrastructure.BazaDanych;

namespace OblaRo.Infrastructure.Repozytoria;

public class RepozytoriumPoczekalni : IRepozytoriumPoczekalni
{
    private readonly KontekstBazyDanych _kontekst;

    public RepozytoriumPoczekalni(KontekstBazyDanych kontekst) => _kontekst = kontekst;

    public Task<UczestnikOczekujacy?> ZnajdzPoIdAsync(Guid id, CancellationToken token = default)
        => _kontekst.UczestnicyOczekujacy.SingleOrDefaultAsync(u => u.Id == id, token);

    /// <summary>
    /// Keeps only rows with the Oczekuje status and puts the earliest joiner first. For example,
    /// participants who joined at 18:05 and 18:02 come back as 18:02 then 18:05.
    /// </summary>
    public Task<List<UczestnikOczekujacy>> PobierzOczekujacychDlaWydarzeniaAsync(Guid wydarzenieId, CancellationToken token = default)
        => _kontekst.UczestnicyOczekujacy
            .Where(u => u.WydarzenieId == wydarzenieId && u.Status == StatusUczestnikaOczekujacego.Oczekuje)
            .OrderBy(u => u.DolaczylUtc)
            .ToListAsync(token);

    public void Dodaj(UczestnikOczekujacy uczestnik)
        => _kontekst.UczestnicyOczekujacy.Add(uczestnik);
}
