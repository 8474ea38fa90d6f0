/*
 * Looks up users by nick or id, reports whether any user exists, and stages new users on the
 * shared context.
 */
using Microsoft.EntityFrameworkCore;
using OblaRo.Application.Interfejsy;
using OblaRo.Domain.Encje;
using OblaRo.Infrastructure.BazaDanych;

namespace OblaRo.Infrastructure.Repozytoria;

public class RepozytoriumUzytkownikow : IRepozytoriumUzytkownikow
{
    private readonly KontekstBazyDanych _kontekst;

    public RepozytoriumUzytkownikow(KontekstBazyDanych kontekst) => _kontekst = kontekst;

    /// <summary>
    /// The nick comparison runs in the database. If two users share a nick, the call throws.
    /// </summary>
    public Task<Uzytkownik?> ZnajdzPoNickuAsync(string nick, CancellationToken token = default)
        => _kontekst.Uzytkownicy.SingleOrDefaultAsync(u => u.Nick == nick, token);

    public Task<Uzytkownik?> ZnajdzPoIdAsync(Guid id, CancellationToken token = default)
        => _kontekst.Uzytkownicy.SingleOrDefaultAsync(u => u.Id == id, token);

    /// <summary>
    /// Returns true as soon as the users table has at least one row, without loading any user.
    /// </summary>
    public Task<bool> IstniejeJakikolwiekUzytkownikAsync(CancellationToken token = default)
        => _kontekst.Uzytkownicy.AnyAsync(token);

    public void Dodaj(Uzytkownik uzytkownik) => _kontekst.Uzytkownicy.Add(uzytkownik);
}
