/*
 * Unit tests for the chat service, which runs here over in-memory fakes of the event repository,
 * the chat repository and the unit of work, so each test can read the stored participants and
 * messages directly. A typical test seeds an event, joins a participant through the service, then
 * calls send, mute, unmute, ban, delete or history and checks the result's success flag and the
 * fake lists. xUnit builds a new instance of the class for every test, so the fakes start empty
 * each time. Two tests block for 2100 ms of real time because a participant's second message sent
 * right after the first is rejected, and the same message sent after that wait is accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using OblaRo.Application.DTO;
using OblaRo.Application.Interfejsy;
using OblaRo.Application.Komendy;
using OblaRo.Application.Serwisy;
using OblaRo.Domain.Encje;
using Xunit;

namespace OblaRo.Tests.Unit;

public class SerwisCzatuTests
{
    /// <summary>
    /// Built once in the constructor over the same fake instances held in the fields below, so
    /// whatever the service stores can be asserted on afterwards.
    /// </summary>
    private readonly SerwisCzatu _serwis;
    private readonly FejkRepozytoriumWydarzen _repozytoriumWydarzen = new();
    private readonly FejkRepozytoriumCzatu _repozytoriumCzatu = new();

    public SerwisCzatuTests()
    {
        // NullLogger discards all log output. The unit-of-work fake saves nothing, since the fake
        // repositories already hold each entity as soon as it is added.
        _serwis = new SerwisCzatu(_repozytoriumWydarzen, _repozytoriumCzatu, new FejkJednostkaPracy(), NullLogger<SerwisCzatu>.Instance);
    }

    /// <summary>
    /// Stores a new event in the fake, whose PobierzOstatnieAsync returns the most recently added
    /// one. Tests that skip this call exercise the no-event path.
    /// </summary>
    private Wydarzenie DodajWydarzenie()
    {
        Wydarzenie wydarzenie = Wydarzenie.Utworz("Testowa impreza");
        _repozytoriumWydarzen.Dodaj(wydarzenie);
        return wydarzenie;
    }

    /// <summary>
    /// Joins through the service rather than inserting directly, so the participant is built
    /// exactly as production code builds it. An event must already exist, because joining fails
    /// without one.
    /// </summary>
    private async Task<UczestnikCzatu> DolaczUczestnikaAsync(string nick = "Gosc")
    {
        WynikOperacji<OdpowiedzDolaczeniaDoCzatuDto> wynik = await _serwis.DolaczAsync(new DolaczDoCzatuKomenda(nick));
        Assert.True(wynik.Sukces);
        // Single throws if the returned id matches no stored participant or more than one.
        return _repozytoriumCzatu.Uczestnicy.Single(u => u.Id == wynik.Dane!.UczestnikCzatuId);
    }

    [Fact]
    public async Task DolaczAsync_BrakWydarzenia_ZwracaNiepowodzenie()
    {
        // No event has been added, so the join is expected to fail.
        WynikOperacji<OdpowiedzDolaczeniaDoCzatuDto> wynik = await _serwis.DolaczAsync(new DolaczDoCzatuKomenda("Ala"));

        Assert.False(wynik.Sukces);
    }

    [Fact]
    public async Task DolaczAsync_PoprawnyNick_TworzyUczestnikaCzatu()
    {
        DodajWydarzenie();

        WynikOperacji<OdpowiedzDolaczeniaDoCzatuDto> wynik = await _serwis.DolaczAsync(new DolaczDoCzatuKomenda("Ala"));

        Assert.True(wynik.Sukces);
        // A non-empty Guid shows that the service gave the new participant a real id.
        Assert.NotEqual(Guid.Empty, wynik.Dane!.UczestnikCzatuId);
        Assert.Single(_repozytoriumCzatu.Uczestnicy);
    }

    [Fact]
    public async Task WyslijWiadomoscAsync_PustaTresc_ZwracaNiepowodzenie()
    {
        DodajWydarzenie();
        UczestnikCzatu uczestnik = await DolaczUczestnikaAsync();

        // Content made only of spaces counts as empty and is rejected before anything is stored.
        WynikOperacji<WiadomoscCzatuHostaDto> wynik = await _serwis.WyslijWiadomoscAsync(
            new WyslijWiadomoscKomenda(uczestnik.Id, "   "));

        Assert.False(wynik.Sukces);
        Assert.Empty(_repozytoriumCzatu.Wiadomosci);
    }

    [Fact]
    public async Task WyslijWiadomoscAsync_ZaDlugaTresc_ZwracaNiepowodzenie()
    {
        DodajWydarzenie();
        UczestnikCzatu uczestnik = await DolaczUczestnikaAsync();
        // A 501-character message is expected to be rejected, with no message stored.
        string zaDluga = new('a', 501);

        WynikOperacji<WiadomoscCzatuHostaDto> wynik = await _serwis.WyslijWiadomoscAsync(
            new WyslijWiadomoscKomenda(uczestnik.Id, zaDluga));

        Assert.False(wynik.Sukces);
        Assert.Empty(_repozytoriumCzatu.Wiadomosci);
    }

    /// <summary>
    /// Each case shows that a single '&lt;' or '&gt;' anywhere in the text is enough for rejection,
    /// not only a full tag.
    /// </summary>
    [Theory]
    [InlineData("cwiczenie <script>alert(1)</script>")]
    [InlineData("polowa znaku >")]
    [InlineData("polowa znaku <")]
    public async Task WyslijWiadomoscAsync_TrescZeZnakamiKatowymi_ZwracaNiepowodzenie(string tresc)
    {
        DodajWydarzenie();
        UczestnikCzatu uczestnik = await DolaczUczestnikaAsync();

        WynikOperacji<WiadomoscCzatuHostaDto> wynik = await _serwis.WyslijWiadomoscAsync(
            new WyslijWiadomoscKomenda(uczestnik.Id, tresc));

        Assert.False(wynik.Sukces);
        Assert.Empty(_repozytoriumCzatu.Wiadomosci);
    }

    [Fact]
    public async Task WyslijWiadomoscAsync_PoprawnaTresc_ZapisujeIZwracaWiadomosc()
    {
        DodajWydarzenie();
        UczestnikCzatu uczestnik = await DolaczUczestnikaAsync("Bartek");

        WynikOperacji<WiadomoscCzatuHostaDto> wynik = await _serwis.WyslijWiadomoscAsync(
            new WyslijWiadomoscKomenda(uczestnik.Id, "Czesc wszystkim!"));

        Assert.True(wynik.Sukces);
        // The nick in the returned DTO comes from the participant who joined as "Bartek", not from
        // the command.
        Assert.Equal("Bartek", wynik.Dane!.Nick);
        Assert.Equal("Czesc wszystkim!", wynik.Dane.Tresc);
        Assert.Single(_repozytoriumCzatu.Wiadomosci);
    }

    [Fact]
    public async Task WyslijWiadomoscAsync_ZwracaUczestnikCzatuIdNadawcy()
    {
        DodajWydarzenie();
        UczestnikCzatu uczestnik = await DolaczUczestnikaAsync("Bartek");

        WynikOperacji<WiadomoscCzatuHostaDto> wynik = await _serwis.WyslijWiadomoscAsync(
            new WyslijWiadomoscKomenda(uczestnik.Id, "Czesc!"));

        Assert.True(wynik.Sukces);
        // The host DTO carries the sender's participant id, which links a message back to the
        // participant to moderate.
        Assert.Equal(uczestnik.Id, wynik.Dane!.UczestnikCzatuId);
    }

    [Fact]
    public async Task PobierzHistorieDlaHostaAsync_ZwracaUczestnikCzatuIdKazdejWiadomosci()
    {
        DodajWydarzenie();
        UczestnikCzatu uczestnik = await DolaczUczestnikaAsync("Bartek");
        await _serwis.WyslijWiadomoscAsync(new WyslijWiadomoscKomenda(uczestnik.Id, "Czesc!"));

        // The host-side history also exposes each message's participant id, unlike the plain
        // history tested further down.
        WynikOperacji<List<WiadomoscCzatuHostaDto>> wynik = await _serwis.PobierzHistorieDlaHostaAsync();

        Assert.True(wynik.Sukces);
        Assert.Single(wynik.Dane!);
        Assert.Equal(uczestnik.Id, wynik.Dane![0].UczestnikCzatuId);
    }

    [Fact]
    public async Task WyslijWiadomoscAsync_UczestnikWyciszony_ZwracaNiepowodzenie()
    {
        DodajWydarzenie();
        UczestnikCzatu uczestnik = await DolaczUczestnikaAsync();
        // The participant is muted before sending, so the send must fail and store nothing.
        await _serwis.WyciszAsync(uczestnik.Id);

        WynikOperacji<WiadomoscCzatuHostaDto> wynik = await _serwis.WyslijWiadomoscAsync(
            new WyslijWiadomoscKomenda(uczestnik.Id, "Czesc"));

        Assert.False(wynik.Sukces);
        Assert.Empty(_repozytoriumCzatu.Wiadomosci);
    }

    [Fact]
    public async Task WyslijWiadomoscAsync_UczestnikOdciszony_MozePisacPonownie()
    {
        DodajWydarzenie();
        UczestnikCzatu uczestnik = await DolaczUczestnikaAsync();
        await _serwis.WyciszAsync(uczestnik.Id);
        // Unmuting right after muting restores the right to send.
        await _serwis.OdciszAsync(uczestnik.Id);

        WynikOperacji<WiadomoscCzatuHostaDto> wynik = await _serwis.WyslijWiadomoscAsync(
            new WyslijWiadomoscKomenda(uczestnik.Id, "Czesc"));

        Assert.True(wynik.Sukces);
    }

    [Fact]
    public async Task WyslijWiadomoscAsync_UczestnikZbanowany_ZwracaNiepowodzenie()
    {
        DodajWydarzenie();
        UczestnikCzatu uczestnik = await DolaczUczestnikaAsync();
        // A banned participant is refused just like a muted one.
        await _serwis.ZbanujAsync(uczestnik.Id);

        WynikOperacji<WiadomoscCzatuHostaDto> wynik = await _serwis.WyslijWiadomoscAsync(
            new WyslijWiadomoscKomenda(uczestnik.Id, "Czesc"));

        Assert.False(wynik.Sukces);
        Assert.Empty(_repozytoriumCzatu.Wiadomosci);
    }

    [Fact]
    public async Task WyslijWiadomoscAsync_NieznanyUczestnik_ZwracaNiepowodzenie()
    {
        DodajWydarzenie();

        WynikOperacji<WiadomoscCzatuHostaDto> wynik = await _serwis.WyslijWiadomoscAsync(
            new WyslijWiadomoscKomenda(Guid.NewGuid(), "Czesc"));

        Assert.False(wynik.Sukces);
    }

    [Fact]
    public async Task WyslijWiadomoscAsync_DrugaWiadomoscZaSzybko_ZostajeOdrzucona_APoOdczekaniuPrzechodzi()
    {
        DodajWydarzenie();
        UczestnikCzatu uczestnik = await DolaczUczestnikaAsync();

        WynikOperacji<WiadomoscCzatuHostaDto> pierwszy = await _serwis.WyslijWiadomoscAsync(
            new WyslijWiadomoscKomenda(uczestnik.Id, "Pierwsza"));
        Assert.True(pierwszy.Sukces);

        // The second send follows the first at once and is refused, so the stored count stays at
        // 1.
        WynikOperacji<WiadomoscCzatuHostaDto> zaSzybko = await _serwis.WyslijWiadomoscAsync(
            new WyslijWiadomoscKomenda(uczestnik.Id, "Druga za szybko"));
        Assert.False(zaSzybko.Sukces);
        Assert.Single(_repozytoriumCzatu.Wiadomosci);

        // Thread.Sleep blocks the test thread for 2.1 seconds, which is long enough for the third
        // send to be accepted.
        Thread.Sleep(2100);

        WynikOperacji<WiadomoscCzatuHostaDto> poOdczekaniu = await _serwis.WyslijWiadomoscAsync(
            new WyslijWiadomoscKomenda(uczestnik.Id, "Po odczekaniu"));
        Assert.True(poOdczekaniu.Sukces);
        Assert.Equal(2, _repozytoriumCzatu.Wiadomosci.Count);
    }

    [Fact]
    public async Task WyslijWiadomoscAsync_RateLimitJestPerUczestnik_InnyUczestnikPiszeBezOgraniczenia()
    {
        DodajWydarzenie();
        UczestnikCzatu pierwszy = await DolaczUczestnikaAsync("Pierwszy");
        // Both participants join before either sends, so the second send tests the per-participant
        // limit rather than the order of joins.
        UczestnikCzatu drugi = await DolaczUczestnikaAsync("Drugi");

        WynikOperacji<WiadomoscCzatuHostaDto> wynik1 = await _serwis.WyslijWiadomoscAsync(
            new WyslijWiadomoscKomenda(pierwszy.Id, "Czesc"));
        Assert.True(wynik1.Sukces);

        WynikOperacji<WiadomoscCzatuHostaDto> wynik2 = await _serwis.WyslijWiadomoscAsync(
            new WyslijWiadomoscKomenda(drugi.Id, "Czesc"));
        // The second participant sends right after the first and still succeeds, so the send limit
        // is tracked per participant.
        Assert.True(wynik2.Sukces);
    }

    [Fact]
    public async Task PobierzHistorieAsync_BrakWydarzenia_ZwracaPustaListe()
    {
        // Unlike joining, reading history with no event succeeds and returns an empty list.
        WynikOperacji<List<WiadomoscCzatuDto>> wynik = await _serwis.PobierzHistorieAsync();

        Assert.True(wynik.Sukces);
        Assert.Empty(wynik.Dane!);
    }

    [Fact]
    public async Task PobierzHistorieAsync_UsunietaWiadomoscNieWystepujeWHistorii()
    {
        DodajWydarzenie();
        UczestnikCzatu uczestnik = await DolaczUczestnikaAsync();
        WynikOperacji<WiadomoscCzatuHostaDto> wiadomosc = await _serwis.WyslijWiadomoscAsync(
            new WyslijWiadomoscKomenda(uczestnik.Id, "Do usuniecia"));
        Assert.True(wiadomosc.Sukces);

        // The fake keeps the message in Wiadomosci and its history query filters on Usunieta, so
        // the empty history below depends on deletion setting that flag.
        await _serwis.UsunWiadomoscAsync(wiadomosc.Dane!.Id);

        WynikOperacji<List<WiadomoscCzatuDto>> historia = await _serwis.PobierzHistorieAsync();

        Assert.True(historia.Sukces);
        Assert.Empty(historia.Dane!);
    }

    [Fact]
    public async Task PobierzHistorieAsync_NieusunieteWiadomosciWracajaWKolejnosciChronologicznej()
    {
        DodajWydarzenie();
        UczestnikCzatu uczestnik = await DolaczUczestnikaAsync();
        await _serwis.WyslijWiadomoscAsync(new WyslijWiadomoscKomenda(uczestnik.Id, "Pierwsza"));
        // The wait avoids the send limit and gives the second message a later WyslanoUtc, which
        // the history ordering relies on.
        Thread.Sleep(2100);
        await _serwis.WyslijWiadomoscAsync(new WyslijWiadomoscKomenda(uczestnik.Id, "Druga"));

        WynikOperacji<List<WiadomoscCzatuDto>> historia = await _serwis.PobierzHistorieAsync();

        Assert.True(historia.Sukces);
        Assert.Equal(2, historia.Dane!.Count);
        Assert.Equal("Pierwsza", historia.Dane[0].Tresc);
        Assert.Equal("Druga", historia.Dane[1].Tresc);
    }

    [Fact]
    public async Task UsunWiadomoscAsync_NieznanaWiadomosc_ZwracaNiepowodzenie()
    {
        // A random id matches no message, so deletion fails.
        WynikOperacji wynik = await _serwis.UsunWiadomoscAsync(Guid.NewGuid());

        Assert.False(wynik.Sukces);
    }

    [Fact]
    public async Task ZbanujAsync_NieznanyUczestnik_ZwracaNiepowodzenie()
    {
        WynikOperacji wynik = await _serwis.ZbanujAsync(Guid.NewGuid());

        Assert.False(wynik.Sukces);
    }

    private sealed class FejkRepozytoriumWydarzen : IRepozytoriumWydarzen
    {
        private readonly List<Wydarzenie> _wydarzenia = [];

        /// <summary>
        /// Returns null when no event has been added, which drives the no-event tests.
        /// </summary>
        public Task<Wydarzenie?> PobierzOstatnieAsync(CancellationToken token = default)
            => Task.FromResult(_wydarzenia.LastOrDefault());

        /// <summary>
        /// SingleOrDefault throws if two events share an id.
        /// </summary>
        public Task<Wydarzenie?> ZnajdzPoIdAsync(Guid id, CancellationToken token = default)
            => Task.FromResult(_wydarzenia.SingleOrDefault(w => w.Id == id));

        public void Dodaj(Wydarzenie wydarzenie)
            => _wydarzenia.Add(wydarzenie);
    }

    private sealed class FejkRepozytoriumCzatu : IRepozytoriumCzatu
    {
        /// <summary>
        /// Public fields so tests can assert on what the service stored.
        /// </summary>
        public readonly List<UczestnikCzatu> Uczestnicy = [];
        public readonly List<WiadomoscCzatu> Wiadomosci = [];

        public Task<UczestnikCzatu?> ZnajdzUczestnikaPoIdAsync(Guid id, CancellationToken token = default)
            => Task.FromResult(Uczestnicy.SingleOrDefault(u => u.Id == id));

        public void DodajUczestnika(UczestnikCzatu uczestnik)
            => Uczestnicy.Add(uczestnik);

        public void DodajWiadomosc(WiadomoscCzatu wiadomosc)
            => Wiadomosci.Add(wiadomosc);

        /// <summary>
        /// Picks the sender's newest message by WyslanoUtc, or null if there is none.
        /// </summary>
        public Task<WiadomoscCzatu?> PobierzOstatniaWiadomoscUczestnikaAsync(Guid nadawcaTozsamoscId, CancellationToken token = default)
            => Task.FromResult(Wiadomosci
                .Where(w => w.NadawcaTozsamoscId == nadawcaTozsamoscId)
                .OrderByDescending(w => w.WyslanoUtc)
                .FirstOrDefault());

        /// <summary>
        /// Filters to one event's non-deleted messages and takes the newest liczbaWiadomosci. For
        /// example, with messages at t1, t2 and t3 and a limit of 2, this yields t3, t2.
        /// </summary>
        public Task<List<WiadomoscCzatu>> PobierzHistorieAsync(Guid wydarzenieId, int liczbaWiadomosci, CancellationToken token = default)
        {
            List<WiadomoscCzatu> wynik = Wiadomosci
                .Where(w => w.WydarzenieId == wydarzenieId && !w.Usunieta)
                .OrderByDescending(w => w.WyslanoUtc)
                .Take(liczbaWiadomosci)
                .ToList();
            // Reversing puts the kept messages oldest first, so the example above becomes t2, t3,
            // the chronological order the history test expects.
            wynik.Reverse();
            return Task.FromResult(wynik);
        }

        public Task<WiadomoscCzatu?> ZnajdzWiadomoscPoIdAsync(Guid id, CancellationToken token = default)
            => Task.FromResult(Wiadomosci.SingleOrDefault(w => w.Id == id));
    }

    private sealed class FejkJednostkaPracy : IJednostkaPracy
    {
        /// <summary>
        /// Reports zero saved changes, since the in-memory lists have nothing to flush.
        /// </summary>
        public Task<int> ZapiszZmianyAsync(CancellationToken token = default) => Task.FromResult(0);
    }
}
