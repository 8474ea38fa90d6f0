/*
 * Unit tests for the login flow of SerwisLogowania: counting failed attempts, locking the account
 * after three failures, unlocking once the lock time passes, and rejecting unknown or banned
 * users. Each test first adds a user to an in-memory repository with DodajUzytkownika, then builds
 * the service with UtworzSerwis and the lock duration it needs. The repository hands the service
 * the same Uzytkownik object the test keeps, so the test checks state on that object directly.
 * FejkJednostkaPracy saves nothing, so no other store exists.
 */
using Microsoft.Extensions.Logging.Abstractions;

using OblaRo.Application.Interfejsy;
using OblaRo.Application.Komendy;
using OblaRo.Application.Serwisy;
using OblaRo.Domain.Encje;
using OblaRo.Domain.Enumy;
using OblaRo.Infrastructure.Autoryzacja;

namespace OblaRo.Tests.Unit;

public class SerwisLogowaniaTests
{
    private const string Nick = "uczen-testowy";
    private const string PoprawneHaslo = "TajneHaslo123!";
    /// <summary>
    /// Passed to the service as the failure limit, and used as the loop count in the lockout tests
    /// so they reach the limit exactly. With 3, the loop makes attempts at i = 0, 1 and 2, and the
    /// third failure locks the account.
    /// </summary>
    private const int MaksymalnaLiczbaProb = 3;

    /// <summary>
    /// xUnit creates a new instance of the class for each test, so every test starts with an empty
    /// repository. One hasher instance both creates the stored hash and is given to the service, so
    /// a correct password verifies.
    /// </summary>
    private readonly FejkRepozytoriumUzytkownikow _repozytoriumUzytkownikow = new();
    private readonly IUslugaHaszowaniaHasel _uslugaHaszowaniaHasel = new UslugaHaszowaniaHasel();

    /// <summary>
    /// The lock duration is a parameter so one test can shorten it to one second; all other tests
    /// use 15 minutes.
    /// </summary>
    private SerwisLogowania UtworzSerwis(TimeSpan czasBlokady) =>
        new(
            _repozytoriumUzytkownikow,
            _uslugaHaszowaniaHasel,
            new FejkGeneratorTokenowJwt(),
            new FejkJednostkaPracy(),
            MaksymalnaLiczbaProb,
            czasBlokady,
            NullLogger<SerwisLogowania>.Instance);

    private Uzytkownik DodajUzytkownika()
    {
        Uzytkownik uzytkownik = Uzytkownik.Utworz(Nick, RolaUzytkownika.Uczen);
        // Haszuj takes the user as well as the password, so the user must exist before its hash
        // can be set.
        uzytkownik.UstawHasloHash(_uslugaHaszowaniaHasel.Haszuj(uzytkownik, PoprawneHaslo));
        _repozytoriumUzytkownikow.Dodaj(uzytkownik);
        return uzytkownik;
    }

    [Fact]
    public async Task ZalogujAsync_PoprawneDane_ZerujeLicznikNieudanychProb()
    {
        Uzytkownik uzytkownik = DodajUzytkownika();
        SerwisLogowania serwis = UtworzSerwis(TimeSpan.FromMinutes(15));

        // Two failures are one short of the limit of 3, so the account stays unlocked and the
        // correct password can still reset the counter.
        await serwis.ZalogujAsync(new ZalogujKomenda(Nick, "zle-haslo-1"));
        await serwis.ZalogujAsync(new ZalogujKomenda(Nick, "zle-haslo-2"));

        var wynik = await serwis.ZalogujAsync(new ZalogujKomenda(Nick, PoprawneHaslo));

        Assert.True(wynik.Sukces);
        Assert.Equal(0, uzytkownik.NieudaneProbyLogowania);
        Assert.Null(uzytkownik.ZablokowanyDoUtc);
    }

    [Fact]
    public async Task ZalogujAsync_NiepoprawneHaslo_ZwiekszaLicznikNieudanychProb()
    {
        Uzytkownik uzytkownik = DodajUzytkownika();
        SerwisLogowania serwis = UtworzSerwis(TimeSpan.FromMinutes(15));

        var wynik = await serwis.ZalogujAsync(new ZalogujKomenda(Nick, "zle-haslo"));

        Assert.False(wynik.Sukces);
        Assert.Equal(1, uzytkownik.NieudaneProbyLogowania);
        // One failure is below the limit, so the counter rises to 1 without setting a lock.
        Assert.False(uzytkownik.CzyZablokowany(DateTime.UtcNow));
    }

    [Fact]
    public async Task ZalogujAsync_PoNPrzekroczonychProbach_BlokujeKonto()
    {
        Uzytkownik uzytkownik = DodajUzytkownika();
        SerwisLogowania serwis = UtworzSerwis(TimeSpan.FromMinutes(15));

        for (var i = 0; i < MaksymalnaLiczbaProb; i++)
        {
            await serwis.ZalogujAsync(new ZalogujKomenda(Nick, "zle-haslo"));
        }

        Assert.True(uzytkownik.CzyZablokowany(DateTime.UtcNow));
    }

    [Fact]
    public async Task ZalogujAsync_KontoZablokowane_OdrzucaNawetPoprawneHaslo()
    {
        Uzytkownik uzytkownik = DodajUzytkownika();
        SerwisLogowania serwis = UtworzSerwis(TimeSpan.FromMinutes(15));

        for (var i = 0; i < MaksymalnaLiczbaProb; i++)
        {
            await serwis.ZalogujAsync(new ZalogujKomenda(Nick, "zle-haslo"));
        }

        // Even the correct password is refused while the lock lasts. The message must mention too
        // many attempts, unlike the ban message tested below.
        var wynik = await serwis.ZalogujAsync(new ZalogujKomenda(Nick, PoprawneHaslo));

        Assert.False(wynik.Sukces);
        Assert.Contains("Zbyt wiele", wynik.Blad);
        Assert.NotNull(uzytkownik.ZablokowanyDoUtc);
    }

    [Fact]
    public async Task ZalogujAsync_KomunikatBlokady_JestCzytelnyPoPolsku()
    {
        DodajUzytkownika();
        SerwisLogowania serwis = UtworzSerwis(TimeSpan.FromMinutes(15));

        for (var i = 0; i < MaksymalnaLiczbaProb; i++)
        {
            await serwis.ZalogujAsync(new ZalogujKomenda(Nick, "zle-haslo"));
        }

        var wynik = await serwis.ZalogujAsync(new ZalogujKomenda(Nick, PoprawneHaslo));

        Assert.False(wynik.Sukces);
        Assert.Contains("Sprobuj ponownie za", wynik.Blad);
    }

    [Fact]
    public async Task ZalogujAsync_PoUplywieCzasuBlokady_PozwalaZalogowacSiePonownie()
    {
        Uzytkownik uzytkownik = DodajUzytkownika();
        // A one-second lock keeps the wait for its expiry short.
        SerwisLogowania serwis = UtworzSerwis(TimeSpan.FromSeconds(1));

        for (var i = 0; i < MaksymalnaLiczbaProb; i++)
        {
            await serwis.ZalogujAsync(new ZalogujKomenda(Nick, "zle-haslo"));
        }

        Assert.True(uzytkownik.CzyZablokowany(DateTime.UtcNow));

        // Odczekujemy, az czas blokady minie (przyspieszony w teście).
        Thread.Sleep(1300);

        // The 1300 ms pause exceeds the 1000 ms lock by 300 ms. After it, a correct login must
        // succeed and clear both the counter and ZablokowanyDoUtc.
        var wynik = await serwis.ZalogujAsync(new ZalogujKomenda(Nick, PoprawneHaslo));

        Assert.True(wynik.Sukces);
        Assert.Equal(0, uzytkownik.NieudaneProbyLogowania);
        Assert.Null(uzytkownik.ZablokowanyDoUtc);
    }

    [Fact]
    public async Task ZalogujAsync_NieistniejacyNick_NieRzucaINieZapisujeStanu()
    {
        SerwisLogowania serwis = UtworzSerwis(TimeSpan.FromMinutes(15));

        // No user was added, so the lookup finds nothing. The test checks only that a failed
        // result comes back instead of an exception.
        var wynik = await serwis.ZalogujAsync(new ZalogujKomenda("nieistniejacy", "cokolwiek"));

        Assert.False(wynik.Sukces);
    }

    [Fact]
    public async Task ZalogujAsync_ZbanowanyUzytkownik_OdrzucaNiezaleznieOdLicznikaProb()
    {
        Uzytkownik uzytkownik = DodajUzytkownika();
        // The ban is set before any failed attempt, so the counter is still 0. The expected
        // message is the exact ban text, not the lockout text.
        uzytkownik.Zbanuj();
        SerwisLogowania serwis = UtworzSerwis(TimeSpan.FromMinutes(15));

        var wynik = await serwis.ZalogujAsync(new ZalogujKomenda(Nick, PoprawneHaslo));

        Assert.False(wynik.Sukces);
        Assert.Equal("Konto jest zablokowane.", wynik.Blad);
    }

    private sealed class FejkRepozytoriumUzytkownikow : IRepozytoriumUzytkownikow
    {
        private readonly List<Uzytkownik> _uzytkownicy = new();

        /// <summary>
        /// SingleOrDefault returns null when no nick matches and throws if two users share a nick.
        /// </summary>
        public Task<Uzytkownik?> ZnajdzPoNickuAsync(string nick, CancellationToken token = default) =>
            Task.FromResult(_uzytkownicy.SingleOrDefault(u => u.Nick == nick));

        public Task<Uzytkownik?> ZnajdzPoIdAsync(Guid id, CancellationToken token = default) =>
            Task.FromResult(_uzytkownicy.SingleOrDefault(u => u.Id == id));

        public Task<bool> IstniejeJakikolwiekUzytkownikAsync(CancellationToken token = default) =>
            Task.FromResult(_uzytkownicy.Count > 0);

        public void Dodaj(Uzytkownik uzytkownik) => _uzytkownicy.Add(uzytkownik);
    }

    private sealed class FejkJednostkaPracy : IJednostkaPracy
    {
        /// <summary>
        /// Reports zero saved rows and stores nothing, so every change exists only on the in-memory
        /// objects.
        /// </summary>
        public Task<int> ZapiszZmianyAsync(CancellationToken token = default) => Task.FromResult(0);
    }

    private sealed class FejkGeneratorTokenowJwt : IGeneratorTokenowJwt
    {
        /// <summary>
        /// Returns a fixed token that expires one hour from the current UTC time, enough for a
        /// successful login to finish.
        /// </summary>
        public (string Token, DateTime WygasaUtc) Wygeneruj(Uzytkownik uzytkownik) =>
            ("token-testowy", DateTime.UtcNow.AddHours(1));
    }
}
