using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using OblaRo.Application.Interfejsy;
using OblaRo.Domain.Encje;
using OblaRo.Domain.Enumy;

namespace OblaRo.Infrastructure.BazaDanych;

/// <summary>
/// Zasiewanie przykladowych danych na potrzeby lokalnego srodowiska dev. Kazdy seed jest
/// idempotentny -- sprawdza przed INSERT czy dane juz istnieja, aby restart API nie rozmnazal rekordow.
/// </summary>
public static class SeedDanych
{
    /// <summary>
    /// Konto hosta dev z rola <see cref="RolaUzytkownika.Host"/>, z nickiem i haslem z konfiguracji
    /// (<c>KontoHostaDev:Nick</c> / <c>KontoHostaDev:Haslo</c>). Zasiewane tylko, gdy w bazie nie ma jeszcze uzytkownikow.
    /// </summary>
    public static async Task SeedujKontoHostaDevAsync(
        KontekstBazyDanych kontekst,
        IUslugaHaszowaniaHasel uslugaHaszowaniaHasel,
        IConfiguration konfiguracja,
        ILogger logger,
        CancellationToken token = default)
    {
        // Any existing user, not only a host, skips this seed, so the dev host is created only on
        // an empty user table.
        if (await kontekst.Uzytkownicy.AnyAsync(token))
        {
            return;
        }

        var nick = konfiguracja["KontoHostaDev:Nick"];
        var haslo = konfiguracja["KontoHostaDev:Haslo"];
        // Missing credentials only log a warning, so the API still starts without a dev account.
        if (string.IsNullOrWhiteSpace(nick) || string.IsNullOrWhiteSpace(haslo))
        {
            logger.LogWarning("Pomijam seed konta hosta dev -- brak ustawien KontoHostaDev:Nick / KontoHostaDev:Haslo w konfiguracji.");
            return;
        }

        // The user is created before hashing because the hashing service takes the user object
        // along with the password.
        var host = Uzytkownik.Utworz(nick, RolaUzytkownika.Host);
        host.UstawHasloHash(uslugaHaszowaniaHasel.Haszuj(host, haslo));

        kontekst.Uzytkownicy.Add(host);

        await kontekst.SaveChangesAsync(token);

        logger.LogInformation("Zasiano konto hosta dev dla nicku {Nick}.", nick);
    }

    /// <summary>
    /// Przykladowe wydarzenie, zeby swieze srodowisko dev mialo z czym pracowac.
    /// Idempotentne (sprawdza istnienie dowolnego wydarzenia).
    /// </summary>
    public static async Task SeedujWydarzenieDevAsync(
        KontekstBazyDanych kontekst,
        ILogger logger,
        CancellationToken token = default)
    {
        // Any event at all counts as seeded. Renaming the sample event does not add a second one.
        if (await kontekst.Wydarzenia.AnyAsync(token))
        {
            return;
        }

        var wydarzenie = Wydarzenie.Utworz("Testowa impreza OblaRo");

        kontekst.Wydarzenia.Add(wydarzenie);

        await kontekst.SaveChangesAsync(token);

        logger.LogInformation("Zasiano przykladowe wydarzenie dev: {WydarzenieId} ({Nazwa}).", wydarzenie.Id, wydarzenie.Nazwa);
    }
}
