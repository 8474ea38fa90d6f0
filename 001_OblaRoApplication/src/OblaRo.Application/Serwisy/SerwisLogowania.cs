/*
 * Signs a user in by nick and password and, on success, returns a JWT along with the user's id,
 * nick and role. The command is validated first. The user is then rejected if missing, without a
 * password hash, banned or locked, and all of these checks run before the password is hashed. A
 * wrong password is recorded on the user entity and saved at once, and that may lock the account.
 * A correct one is recorded, the hash may be upgraded, and the changes are saved before the token
 * is generated.
 */
using Microsoft.Extensions.Logging;
using OblaRo.Application.DTO;
using OblaRo.Application.Interfejsy;
using OblaRo.Application.Komendy;
using OblaRo.Application.Walidacja;

namespace OblaRo.Application.Serwisy;

public sealed class SerwisLogowania : ISerwisLogowania
{
    private readonly IRepozytoriumUzytkownikow _repozytoriumUzytkownikow;
    private readonly IUslugaHaszowaniaHasel _uslugaHaszowaniaHasel;
    private readonly IGeneratorTokenowJwt _generatorTokenowJwt;
    private readonly IJednostkaPracy _jednostkaPracy;
    /// <summary>
    /// Attempt limit handed to the user entity when a failure is recorded; here it also appears as
    /// the maximum in the log message.
    /// </summary>
    private readonly int _maksymalnaLiczbaProb;
    /// <summary>
    /// Lock length handed to the user entity along with the attempt limit, so the entity decides
    /// when a lock begins and ends.
    /// </summary>
    private readonly TimeSpan _czasBlokady;
    private readonly ILogger<SerwisLogowania> _logger;

    public SerwisLogowania(
        IRepozytoriumUzytkownikow repozytoriumUzytkownikow,
        IUslugaHaszowaniaHasel uslugaHaszowaniaHasel,
        IGeneratorTokenowJwt generatorTokenowJwt,
        IJednostkaPracy jednostkaPracy,
        int maksymalnaLiczbaProb,
        TimeSpan czasBlokady,
        ILogger<SerwisLogowania> logger)
    {
        _repozytoriumUzytkownikow = repozytoriumUzytkownikow;
        _uslugaHaszowaniaHasel = uslugaHaszowaniaHasel;
        _generatorTokenowJwt = generatorTokenowJwt;
        _jednostkaPracy = jednostkaPracy;
        _maksymalnaLiczbaProb = maksymalnaLiczbaProb;
        _czasBlokady = czasBlokady;
        _logger = logger;
    }

    public async Task<WynikOperacji<OdpowiedzLogowaniaDto>> ZalogujAsync(
        ZalogujKomenda komenda, CancellationToken token = default)
    {
        var bladWalidacji = WalidatorZalogujKomenda.Waliduj(komenda);
        if (bladWalidacji is not null)
            return WynikOperacji<OdpowiedzLogowaniaDto>.Niepowodzenie(bladWalidacji);

        // A missing user and a user with a null password hash both fall into the same generic
        // failure below.
        var uzytkownik = await _repozytoriumUzytkownikow.ZnajdzPoNickuAsync(komenda.Nick, token);
        // Jeden ten sam komunikat dla "nie ma takiego" i "zle haslo" celowo --
        // nikt bez konta nie moze wyciagnac informacji, ktore nicki istnieja.
        if (uzytkownik is null || uzytkownik.HasloHash is null)
        {
            _logger.LogInformation("Nieudana proba logowania -- nick {Nick} nie istnieje lub nie ma ustawionego hasla.", komenda.Nick);
            return WynikOperacji<OdpowiedzLogowaniaDto>.Niepowodzenie("Nieprawidlowy nick lub haslo.");
        }

        if (uzytkownik.Zbanowany)
        {
            _logger.LogInformation("Proba logowania zbanowanego uzytkownika {UzytkownikId}.", uzytkownik.Id);
            return WynikOperacji<OdpowiedzLogowaniaDto>.Niepowodzenie("Konto jest zablokowane.");
        }

        // The instant is captured once and reused by both lock checks and by the remaining-time
        // message, so they all measure against the same moment.
        var teraz = DateTime.UtcNow;
        // Najpierw sprawdzamy blokade PRZED weryfikacja hasla -- haszowanie (celowo drogie
        // obliczeniowo) nie moze sluzyc do zalewania serwera zapytaniami, gdy konto
        // jest juz zablokowane.
        if (uzytkownik.CzyZablokowany(teraz))
        {
            _logger.LogInformation("Proba logowania zablokowanego (brute force) uzytkownika {UzytkownikId}.", uzytkownik.Id);
            // The null-forgiving operator relies on ZablokowanyDoUtc being set whenever
            // CzyZablokowany returns true.
            return WynikOperacji<OdpowiedzLogowaniaDto>.Niepowodzenie(ZbudujKomunikatBlokady(uzytkownik.ZablokowanyDoUtc!.Value, teraz));
        }

        var wynik = _uslugaHaszowaniaHasel.Weryfikuj(uzytkownik, uzytkownik.HasloHash, komenda.Haslo);
        if (wynik == WynikWeryfikacjiHasla.Niepoprawne)
        {
            uzytkownik.ZanotujNieudaneLogowanie(_maksymalnaLiczbaProb, _czasBlokady);
            // The failed attempt is saved before returning, so the counter persists even though
            // the request ends in failure.
            await _jednostkaPracy.ZapiszZmianyAsync(token);
            // Re-checking with the same instant shows whether this very attempt crossed the limit,
            // so the lock message appears on the attempt that triggers the lock and not one
            // attempt later.
            if (uzytkownik.CzyZablokowany(teraz))
            {
                _logger.LogWarning("Konto uzytkownika {UzytkownikId} zablokowane po {LiczbaProb} nieudanych probach logowania, do {ZablokowanyDoUtc:o}.",
                    uzytkownik.Id, uzytkownik.NieudaneProbyLogowania, uzytkownik.ZablokowanyDoUtc);
                return WynikOperacji<OdpowiedzLogowaniaDto>.Niepowodzenie(ZbudujKomunikatBlokady(uzytkownik.ZablokowanyDoUtc!.Value, teraz));
            }
            _logger.LogInformation("Nieudana proba logowania -- bledne haslo dla uzytkownika {UzytkownikId} (proba {LiczbaProb}/{Maksimum}).",
                uzytkownik.Id, uzytkownik.NieudaneProbyLogowania, _maksymalnaLiczbaProb);
            return WynikOperacji<OdpowiedzLogowaniaDto>.Niepowodzenie("Nieprawidlowy nick lub haslo.");
        }

        // Recorded in memory only; the save below persists it together with any new hash.
        uzytkownik.ZanotujUdaneLogowanie();

        // Ewentualne ulepszenie parametrow haszowania zachodzi po prawidlowej weryfikacji
        // i zwiazane jest z konkretnym hasherem -- dlatego robi to serwis, nie domena.
        if (wynik == WynikWeryfikacjiHasla.PoprawneWymagaRehaszowania)
            uzytkownik.UstawHasloHash(_uslugaHaszowaniaHasel.Haszuj(uzytkownik, komenda.Haslo));

        await _jednostkaPracy.ZapiszZmianyAsync(token);

        // The token is issued only after the save, so it is never handed out for a login whose
        // state was not stored.
        var (tokenJwt, wygasaUtc) = _generatorTokenowJwt.Wygeneruj(uzytkownik);
        _logger.LogInformation("Uzytkownik {UzytkownikId} zalogowany pomyslnie.", uzytkownik.Id);

        return WynikOperacji<OdpowiedzLogowaniaDto>.Ok(
            new OdpowiedzLogowaniaDto(tokenJwt, wygasaUtc, uzytkownik.Id, uzytkownik.Nick, uzytkownik.Rola));
    }

    /// <summary>
    /// Rounds the time left up to whole minutes and returns at least 1. For example, locked until
    /// 12:10:30 with the time now 12:05:00 gives 5.5 minutes, which becomes 6. A remaining time of
    /// 20 seconds gives 1, and a zero or negative difference is also raised to 1.
    /// </summary>
    private static string ZbudujKomunikatBlokady(DateTime zablokowanyDoUtc, DateTime terazUtc)
    {
        var minutyDoOdblokowania = Math.Max(1, (int)Math.Ceiling((zablokowanyDoUtc - terazUtc).TotalMinutes));
        return $"Zbyt wiele nieudanych prob logowania. Sprobuj ponownie za {minutyDoOdblokowania} min.";
    }
}
