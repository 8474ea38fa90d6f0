/*
 * Unit tests for SerwisMuzyki, the playback service, cover checks on new tracks, playback state
 * changes (play, pause, resume, next, previous, volume) and playlist edits. The service is wired
 * to in-memory repositories backed by lists and to a unit of work that saves nothing, so all state
 * lives in those lists. Helpers seed an event and tracks straight into the fakes. The service
 * calls are then made, and their results are checked for Sukces and the returned data. The fake
 * event repository treats the last event added as the latest, and each test that needs an event
 * adds exactly one.
 */
using Microsoft.Extensions.Logging.Abstractions;
using OblaRo.Application.DTO;
using OblaRo.Application.Interfejsy;
using OblaRo.Application.Komendy;
using OblaRo.Application.Serwisy;
using OblaRo.Domain.Enumy;
using Encje = OblaRo.Domain.Encje;

namespace OblaRo.Tests.Unit;

/// <summary>
/// xUnit builds a new instance of this class for each test, so the constructor's fresh fakes keep
/// tests from sharing events, tracks or playlist entries.
/// </summary>
public class SerwisMuzykiTests
{
    private readonly SerwisMuzyki _serwis;
    /// <summary>
    /// The fakes are kept as fields so tests can seed data with Dodaj directly, without going
    /// through the service, while the service reads the same instances.
    /// </summary>
    private readonly FejkRepozytoriumWydarzen _repozytoriumWydarzen = new();
    private readonly FejkRepozytoriumUtworow _repozytoriumUtworow = new();
    private readonly FejkRepozytoriumPlaylisty _repozytoriumPlaylisty = new();

    public SerwisMuzykiTests()
    {
        // The same fake instances are handed to the service and kept in the fields, and NullLogger
        // discards all log output.
        _serwis = new SerwisMuzyki(
            _repozytoriumWydarzen,
            _repozytoriumUtworow,
            _repozytoriumPlaylisty,
            new FejkJednostkaPracy(),
            NullLogger<SerwisMuzyki>.Instance);
    }

    /// <summary>
    /// Registers one event in the fake repository. The service calls take no event id, so with a
    /// single event seeded it is the one PobierzOstatnieAsync returns.
    /// </summary>
    private Encje.Wydarzenie DodajWydarzenie()
    {
        var wydarzenie = Encje.Wydarzenie.Utworz("Testowa impreza");
        _repozytoriumWydarzen.Dodaj(wydarzenie);
        return wydarzenie;
    }

    private Encje.Utwor DodajUtwor(string tytul = "Utwor")
    {
        // The Guid in the URL gives each track a distinct address, and every track lasts 60000 ms,
        // one minute.
        var utwor = Encje.Utwor.Utworz(tytul, "Wykonawca", $"https://przyklad.pl/{Guid.NewGuid()}.mp3", 60000);
        _repozytoriumUtworow.Dodaj(utwor);
        return utwor;
    }

    /// <summary>
    /// Adds through the service rather than the fake, so the service assigns the ordering. It
    /// asserts success, then picks this track's entry out of the full playlist the call returns.
    /// </summary>
    private async Task<PozycjaPlaylistyDto> DodajDoPlaylistyAsync(Guid wydarzenieId, Guid utworId)
    {
        var wynik = await _serwis.DodajDoPlaylistyAsync(utworId);
        Assert.True(wynik.Sukces);
        // Single throws if the track appears zero times or more than once, which fails the test at
        // this point.
        return wynik.Dane!.Single(p => p.Utwor.Id == utworId);
    }

    // --- DodajUtworAsync ---

    [Theory]
    [InlineData("")]
    [InlineData("   ")]
    public async Task DodajUtworAsync_PustyTytul_ZwracaNiepowodzenie(string tytul)
    {
        // Empty and whitespace-only titles must both be rejected, and the URL and duration here
        // are valid, so only the title can cause the failure.
        var wynik = await _serwis.DodajUtworAsync(new DodajUtworKomenda(tytul, null, "https://przyklad.pl/a.mp3", 1000));
        Assert.False(wynik.Sukces);
    }

    [Theory]
    [InlineData("")]
    [InlineData("nie-jest-to-url")]
    public async Task DodajUtworAsync_NiepoprawnyUrl_ZwracaNiepowodzenie(string url)
    {
        // An empty string and text without a scheme must both fail the URL check while every other
        // field is valid.
        var wynik = await _serwis.DodajUtworAsync(new DodajUtworKomenda("Tytul", null, url, 1000));
        Assert.False(wynik.Sukces);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(-100)]
    public async Task DodajUtworAsync_NiedodatniCzasTrwania_ZwracaNiepowodzenie(int czasTrwaniaMs)
    {
        // Zero and negative durations are both rejected, so the duration must be strictly
        // positive.
        var wynik = await _serwis.DodajUtworAsync(new DodajUtworKomenda("Tytul", null, "https://przyklad.pl/a.mp3", czasTrwaniaMs));
        Assert.False(wynik.Sukces);
    }

    [Fact]
    public async Task DodajUtworAsync_PoprawneDane_DodajeIZwracaUtwor()
    {
        var wynik = await _serwis.DodajUtworAsync(new DodajUtworKomenda("Tytul", "Wykonawca", "https://przyklad.pl/a.mp3", 180000));

        Assert.True(wynik.Sukces);
        Assert.Equal("Tytul", wynik.Dane.Tytul);
        Assert.Equal(180000, wynik.Dane.CzasTrwaniaMs);
    }

    // --- PobierzStanAsync ---

    [Fact]
    public async Task PobierzStanAsync_BrakWydarzenia_ZwracaCiszeNieBlad()
    {
        // No event is seeded, and the expected result is still success, with a stopped state and
        // no track rather than an error.
        var wynik = await _serwis.PobierzStanAsync();

        Assert.True(wynik.Sukces);
        Assert.Equal(StanOdtwarzania.Zatrzymany, wynik.Dane!.Stan);
        Assert.Null(wynik.Dane.UtworId);
    }

    // --- OdtworzAsync ---

    [Fact]
    public async Task OdtworzAsync_ZPodanymUtworId_PrzelaczaOdZera()
    {
        DodajWydarzenie();
        var utwor = DodajUtwor();

        // Playing an explicit track starts it from position 0 and copies its title and URL into
        // the returned state.
        var wynik = await _serwis.OdtworzAsync(utwor.Id);

        Assert.True(wynik.Sukces);
        Assert.Equal(utwor.Id, wynik.Dane!.UtworId);
        Assert.Equal(0, wynik.Dane.PozycjaStartowaMs);
        Assert.Equal(StanOdtwarzania.Odtwarza, wynik.Dane.Stan);
        Assert.Equal(utwor.Tytul, wynik.Dane.Tytul);
        Assert.Equal(utwor.Url, wynik.Dane.Url);
    }

    [Fact]
    public async Task OdtworzAsync_NieistniejacyUtworId_ZwracaNiepowodzenie()
    {
        DodajWydarzenie();

        var wynik = await _serwis.OdtworzAsync(Guid.NewGuid());

        Assert.False(wynik.Sukces);
    }

    [Fact]
    public async Task OdtworzAsync_BezUtworIdGdyWstrzymana_WznawiaOdZapisanejPozycji()
    {
        var wydarzenie = DodajWydarzenie();
        var utwor = DodajUtwor();
        await _serwis.OdtworzAsync(utwor.Id);
        // The sleep lets some playback time pass before the pause, so the saved position is not
        // trivially the starting value.
        Thread.Sleep(50);
        await _serwis.WstrzymajAsync();
        // This is the position as read from the seeded event after the pause. Resuming without a
        // track id must start from exactly this value and set a start time again.
        var pozycjaPoPauzie = wydarzenie.PozycjaStartowaMs;

        var wynik = await _serwis.OdtworzAsync();

        Assert.True(wynik.Sukces);
        Assert.Equal(StanOdtwarzania.Odtwarza, wynik.Dane!.Stan);
        Assert.Equal(pozycjaPoPauzie, wynik.Dane.PozycjaStartowaMs);
        Assert.NotNull(wynik.Dane.CzasStartuUtc);
    }

    [Fact]
    public async Task OdtworzAsync_BezUtworIdGdyNicNieWybrane_ZwracaNiepowodzenie()
    {
        DodajWydarzenie();

        // Nothing was chosen before, so a bare play has no track to resume and must fail.
        var wynik = await _serwis.OdtworzAsync();

        Assert.False(wynik.Sukces);
    }

    // --- WstrzymajAsync ---

    [Fact]
    public async Task WstrzymajAsync_PrzeliczaPozycjeNaPodstawieUplynietegoCzasu()
    {
        DodajWydarzenie();
        var utwor = DodajUtwor();
        await _serwis.OdtworzAsync(utwor.Id);
        Thread.Sleep(200);

        var wynik = await _serwis.WstrzymajAsync();

        Assert.True(wynik.Sukces);
        Assert.Equal(StanOdtwarzania.Wstrzymany, wynik.Dane!.Stan);
        Assert.Null(wynik.Dane.CzasStartuUtc);
        // Pausing turns the time elapsed since the start into a position. After a 200 ms sleep the
        // expected value is about 200, and the range of 150 to 5000 leaves slack for timer
        // granularity and slow runs. The start time is cleared because the track no longer runs.
        Assert.InRange(wynik.Dane.PozycjaStartowaMs, 150, 5000);
    }

    // --- NastepnyAsync / PoprzedniAsync ---

    [Fact]
    public async Task NastepnyAsync_PustaPlaylista_ZwracaNiepowodzenie()
    {
        DodajWydarzenie();

        // An event with an empty playlist has nothing to advance to, so the call fails.
        var wynik = await _serwis.NastepnyAsync();

        Assert.False(wynik.Sukces);
    }

    [Fact]
    public async Task NastepnyAsync_NicNieGra_StartujeOdPierwszejPozycji()
    {
        var wydarzenie = DodajWydarzenie();
        var utwor1 = DodajUtwor("A");
        var utwor2 = DodajUtwor("B");
        await DodajDoPlaylistyAsync(wydarzenie.Id, utwor1.Id);
        await DodajDoPlaylistyAsync(wydarzenie.Id, utwor2.Id);

        // With nothing playing, next starts at the first playlist entry, A at order 0, not at B.
        var wynik = await _serwis.NastepnyAsync();

        Assert.True(wynik.Sukces);
        Assert.Equal(utwor1.Id, wynik.Dane!.UtworId);
        Assert.Equal(StanOdtwarzania.Odtwarza, wynik.Dane.Stan);
    }

    [Fact]
    public async Task NastepnyAsync_WSrodkuKolejki_PrzechodziDoKolejnego()
    {
        var wydarzenie = DodajWydarzenie();
        var utwor1 = DodajUtwor("A");
        var utwor2 = DodajUtwor("B");
        await DodajDoPlaylistyAsync(wydarzenie.Id, utwor1.Id);
        await DodajDoPlaylistyAsync(wydarzenie.Id, utwor2.Id);
        await _serwis.OdtworzAsync(utwor1.Id);

        // From A, next moves to B and restarts at position 0.
        var wynik = await _serwis.NastepnyAsync();

        Assert.True(wynik.Sukces);
        Assert.Equal(utwor2.Id, wynik.Dane!.UtworId);
        Assert.Equal(0, wynik.Dane.PozycjaStartowaMs);
    }

    [Fact]
    public async Task NastepnyAsync_NaOstatnimUtworze_ZatrzymujeIUtworIdJestNull()
    {
        var wydarzenie = DodajWydarzenie();
        var utwor1 = DodajUtwor("A");
        var utwor2 = DodajUtwor("B");
        await DodajDoPlaylistyAsync(wydarzenie.Id, utwor1.Id);
        await DodajDoPlaylistyAsync(wydarzenie.Id, utwor2.Id);
        await _serwis.OdtworzAsync(utwor2.Id);

        // Next past the last entry still succeeds, but it stops playback and clears the track
        // instead of wrapping round to A.
        var wynik = await _serwis.NastepnyAsync();

        Assert.True(wynik.Sukces);
        Assert.Null(wynik.Dane!.UtworId);
        Assert.Equal(StanOdtwarzania.Zatrzymany, wynik.Dane.Stan);
    }

    [Fact]
    public async Task PoprzedniAsync_NaPierwszymUtworze_ZatrzymujeIUtworIdJestNull()
    {
        var wydarzenie = DodajWydarzenie();
        var utwor1 = DodajUtwor("A");
        var utwor2 = DodajUtwor("B");
        await DodajDoPlaylistyAsync(wydarzenie.Id, utwor1.Id);
        await DodajDoPlaylistyAsync(wydarzenie.Id, utwor2.Id);
        await _serwis.OdtworzAsync(utwor1.Id);

        // Previous before the first entry likewise stops playback and clears the track instead of
        // wrapping round to B.
        var wynik = await _serwis.PoprzedniAsync();

        Assert.True(wynik.Sukces);
        Assert.Null(wynik.Dane!.UtworId);
        Assert.Equal(StanOdtwarzania.Zatrzymany, wynik.Dane.Stan);
    }

    [Fact]
    public async Task PoprzedniAsync_WSrodkuKolejki_PrzechodziDoPoprzedniego()
    {
        var wydarzenie = DodajWydarzenie();
        var utwor1 = DodajUtwor("A");
        var utwor2 = DodajUtwor("B");
        await DodajDoPlaylistyAsync(wydarzenie.Id, utwor1.Id);
        await DodajDoPlaylistyAsync(wydarzenie.Id, utwor2.Id);
        await _serwis.OdtworzAsync(utwor2.Id);

        var wynik = await _serwis.PoprzedniAsync();

        Assert.True(wynik.Sukces);
        Assert.Equal(utwor1.Id, wynik.Dane!.UtworId);
    }

    // --- UstawGlosnoscAsync ---

    [Theory]
    [InlineData(-0.01f)]
    [InlineData(1.5f)]
    public async Task UstawGlosnoscAsync_PozaZakresem_ZwracaNiepowodzenie(float wartosc)
    {
        // Values just below zero and above one are both rejected, even while nothing is playing.
        DodajWydarzenie();

        var wynik = await _serwis.UstawGlosnoscAsync(wartosc);

        Assert.False(wynik.Sukces);
    }

    [Fact]
    public async Task UstawGlosnoscAsync_WZakresie_UstawiaINieRuszaStanuOdtwarzania()
    {
        var wydarzenie = DodajWydarzenie();
        var utwor = DodajUtwor();
        await _serwis.OdtworzAsync(utwor.Id);

        // Changing the volume while a track plays must leave the playback state and the current
        // track untouched.
        var wynik = await _serwis.UstawGlosnoscAsync(0.3f);

        Assert.True(wynik.Sukces);
        Assert.Equal(0.3f, wynik.Dane!.GlosnoscMaster);
        Assert.Equal(StanOdtwarzania.Odtwarza, wynik.Dane.Stan);
        Assert.Equal(utwor.Id, wynik.Dane.UtworId);
    }

    // --- Playlista ---

    [Fact]
    public async Task DodajDoPlaylistyAsync_DodajeNaKoniecZRosnacaKolejnoscia()
    {
        var wydarzenie = DodajWydarzenie();
        var utwor1 = DodajUtwor("A");
        var utwor2 = DodajUtwor("B");

        // Two appends give orders 0 and 1, so order counts from zero in the sequence of appends.
        // The result holds the whole playlist, not only the new entry.
        await _serwis.DodajDoPlaylistyAsync(utwor1.Id);
        var wynik = await _serwis.DodajDoPlaylistyAsync(utwor2.Id);

        Assert.True(wynik.Sukces);
        Assert.Equal(2, wynik.Dane!.Count);
        Assert.Equal(0, wynik.Dane[0].Kolejnosc);
        Assert.Equal(1, wynik.Dane[1].Kolejnosc);
    }

    [Fact]
    public async Task DodajDoPlaylistyAsync_NieistniejacyUtwor_ZwracaNiepowodzenie()
    {
        DodajWydarzenie();

        var wynik = await _serwis.DodajDoPlaylistyAsync(Guid.NewGuid());

        Assert.False(wynik.Sukces);
    }

    [Fact]
    public async Task UsunZPlaylistyAsync_UsuwaPozycje()
    {
        var wydarzenie = DodajWydarzenie();
        var utwor = DodajUtwor();
        var pozycja = await DodajDoPlaylistyAsync(wydarzenie.Id, utwor.Id);

        // Removing the only entry returns the playlist as it now stands, which is empty.
        var wynik = await _serwis.UsunZPlaylistyAsync(pozycja.Id);

        Assert.True(wynik.Sukces);
        Assert.Empty(wynik.Dane!);
    }

    [Fact]
    public async Task UsunZPlaylistyAsync_NieistniejacaPozycja_JestIdempotentna()
    {
        DodajWydarzenie();

        // Removing an id that was never added still reports success.
        var wynik = await _serwis.UsunZPlaylistyAsync(Guid.NewGuid());

        Assert.True(wynik.Sukces);
    }

    [Fact]
    public async Task PobierzPlaylisteAsync_OznaczaAktualnieGranaPozycje()
    {
        var wydarzenie = DodajWydarzenie();
        var utwor1 = DodajUtwor("A");
        var utwor2 = DodajUtwor("B");
        await DodajDoPlaylistyAsync(wydarzenie.Id, utwor1.Id);
        await DodajDoPlaylistyAsync(wydarzenie.Id, utwor2.Id);
        await _serwis.OdtworzAsync(utwor2.Id);

        // Only the entry for B, the track playing, is flagged as current.
        var wynik = await _serwis.PobierzPlaylisteAsync();

        Assert.True(wynik.Sukces);
        Assert.False(wynik.Dane!.Single(p => p.Utwor.Id == utwor1.Id).CzyAktualnieGrana);
        Assert.True(wynik.Dane!.Single(p => p.Utwor.Id == utwor2.Id).CzyAktualnieGrana);
    }

    // --- Fejki ---

    private sealed class FejkRepozytoriumWydarzen : IRepozytoriumWydarzen
    {
        /// <summary>
        /// PobierzOstatnieAsync returns the event added last, or null when none was seeded, as in
        /// the PobierzStanAsync test.
        /// </summary>
        private readonly List<Encje.Wydarzenie> _wydarzenia = new();

        public Task<Encje.Wydarzenie?> PobierzOstatnieAsync(CancellationToken token = default) =>
            Task.FromResult(_wydarzenia.LastOrDefault());

        /// <summary>
        /// SingleOrDefault throws if two events share an id and returns null when none matches.
        /// </summary>
        public Task<Encje.Wydarzenie?> ZnajdzPoIdAsync(Guid id, CancellationToken token = default) =>
            Task.FromResult(_wydarzenia.SingleOrDefault(w => w.Id == id));

        public void Dodaj(Encje.Wydarzenie wydarzenie) => _wydarzenia.Add(wydarzenie);
    }

    private sealed class FejkRepozytoriumUtworow : IRepozytoriumUtworow
    {
        private readonly List<Encje.Utwor> _utwory = new();

        public Task<Encje.Utwor?> ZnajdzPoIdAsync(Guid id, CancellationToken token = default) =>
            Task.FromResult(_utwory.SingleOrDefault(u => u.Id == id));

        /// <summary>
        /// Returns a new list of all tracks sorted by title.
        /// </summary>
        public Task<List<Encje.Utwor>> PobierzWszystkieAsync(CancellationToken token = default) =>
            Task.FromResult(_utwory.OrderBy(u => u.Tytul).ToList());

        public void Dodaj(Encje.Utwor utwor) => _utwory.Add(utwor);
    }

    private sealed class FejkRepozytoriumPlaylisty : IRepozytoriumPlaylisty
    {
        private readonly List<Encje.PozycjaPlaylisty> _pozycje = new();

        public Task<Encje.PozycjaPlaylisty?> ZnajdzPoIdAsync(Guid pozycjaId, CancellationToken token = default) =>
            Task.FromResult(_pozycje.SingleOrDefault(p => p.Id == pozycjaId));

        /// <summary>
        /// Filters to one event and sorts by Kolejnosc, so the order values the service assigns
        /// decide the playlist sequence the tests see.
        /// </summary>
        public Task<List<Encje.PozycjaPlaylisty>> PobierzUporzadkowanaDlaWydarzeniaAsync(Guid wydarzenieId, CancellationToken token = default) =>
            Task.FromResult(_pozycje.Where(p => p.WydarzenieId == wydarzenieId).OrderBy(p => p.Kolejnosc).ToList());

        public void Dodaj(Encje.PozycjaPlaylisty pozycja) => _pozycje.Add(pozycja);

        /// <summary>
        /// List.Remove drops the first matching entry and does nothing if the entry is absent,
        /// which the test of removing an unknown id relies on.
        /// </summary>
        public void Usun(Encje.PozycjaPlaylisty pozycja) => _pozycje.Remove(pozycja);
    }

    private sealed class FejkJednostkaPracy : IJednostkaPracy
    {
        /// <summary>
        /// Saves nothing and reports zero changes, because the fakes' lists already hold every
        /// change the service makes.
        /// </summary>
        public Task<int> ZapiszZmianyAsync(CancellationToken token = default) => Task.FromResult(0);
    }
}
