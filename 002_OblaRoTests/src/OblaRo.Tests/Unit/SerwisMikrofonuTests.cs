/*
 * Unit tests for SerwisMikrofonu, which grants a participant on stage a timed microphone, revokes
 * it, expires it and reports who holds it. The service is built over in-memory fakes: event,
 * waiting-room, stage-slot and microphone-history repositories, a no-op unit of work and a LiveKit
 * admin service that counts calls. Helper methods seed an event and participants who hold stage
 * slots. The tests then check the result objects, the event's active-microphone fields, the
 * recorded LiveKit calls and the history entries. The scene fake shares the waiting-room fake so
 * that it can resolve nicks for occupied slots.
 */
using Microsoft.Extensions.Logging.Abstractions;
using OblaRo.Application.DTO;
using OblaRo.Application.Interfejsy;
using OblaRo.Application.Serwisy;
using OblaRo.Domain.Encje;
using Xunit;

namespace OblaRo.Tests.Unit;

public class SerwisMikrofonuTests
{
    /// <summary>
    /// Room name handed to the service; the grant test expects it to reach LiveKit unchanged.
    /// </summary>
    private const string PokojGlowny = "impreza-glowna";

    /// <summary>
    /// xUnit creates a new class instance for every test, so these fakes start empty each time and
    /// tests cannot leak state into each other.
    /// </summary>
    private readonly FejkRepozytoriumWydarzen _repozytoriumWydarzen = new();
    private readonly FejkRepozytoriumPoczekalni _repozytoriumPoczekalni = new();
    private readonly FejkRepozytoriumHistoriiMikrofonu _repozytoriumHistoriiMikrofonu = new();
    private readonly FejkSerwisAdministracjiLiveKit _serwisAdministracjiLiveKit = new();
    /// <summary>
    /// Assigned in the constructor rather than inline because it needs the waiting-room fake, and a
    /// field initializer cannot read another instance field.
    /// </summary>
    private readonly FejkRepozytoriumSceny _repozytoriumSceny;
    private readonly SerwisMikrofonu _serwis;

    public SerwisMikrofonuTests()
    {
        // The scene fake gets the same waiting-room instance the service uses, so nicks it
        // resolves match participants the tests added.
        _repozytoriumSceny = new FejkRepozytoriumSceny(_repozytoriumPoczekalni);
        // The fakes are passed by reference, so tests can inspect what the service changed;
        // NullLogger throws away any log output.
        _serwis = new SerwisMikrofonu(
            _repozytoriumWydarzen,
            _repozytoriumPoczekalni,
            _repozytoriumSceny,
            _repozytoriumHistoriiMikrofonu,
            _serwisAdministracjiLiveKit,
            new FejkJednostkaPracy(),
            PokojGlowny,
            NullLogger<SerwisMikrofonu>.Instance);
    }

    /// <summary>
    /// Registers the event in the fake; the tests later read the same object to see what the
    /// service changed on it.
    /// </summary>
    private Wydarzenie DodajWydarzenie()
    {
        var wydarzenie = Wydarzenie.Utworz("Testowa impreza");
        _repozytoriumWydarzen.Dodaj(wydarzenie);
        return wydarzenie;
    }

    /// <summary>
    /// Builds a participant who is already admitted to the stage, stores them in the waiting room
    /// and gives them slot numerSlotu. Both repositories must hold them, because the scene fake
    /// looks up nicks in the waiting-room fake.
    /// </summary>
    private UczestnikOczekujacy DodajUczestnikaNaScenie(Guid wydarzenieId, int numerSlotu, string nick = "Gosc")
    {
        var uczestnik = UczestnikOczekujacy.Dolacz(wydarzenieId, nick);
        uczestnik.WpuscNaScene();
        _repozytoriumPoczekalni.Dodaj(uczestnik);

        var slot = SlotSceny.Utworz(wydarzenieId, numerSlotu);
        slot.Przypisz(uczestnik.Id);
        _repozytoriumSceny.Dodaj(slot);

        return uczestnik;
    }

    [Fact]
    public async Task PrzyznajAsync_BrakWydarzenia_ZwracaNiepowodzenie()
    {
        // No event and an unknown participant id; the only expectation is a failed result.
        var wynik = await _serwis.PrzyznajAsync(Guid.NewGuid(), 5, "Host");

        Assert.False(wynik.Sukces);
    }

    /// <summary>
    /// Both zero and negative durations must be rejected even though the participant is validly on
    /// stage, so the duration is the only reason for failure.
    /// </summary>
    [Theory]
    [InlineData(0)]
    [InlineData(-1)]
    public async Task PrzyznajAsync_NiedodatniCzas_ZwracaNiepowodzenie(int czasSekundy)
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnik = DodajUczestnikaNaScenie(wydarzenie.Id, 1);

        var wynik = await _serwis.PrzyznajAsync(uczestnik.Id, czasSekundy, "Host");

        Assert.False(wynik.Sukces);
    }

    [Fact]
    public async Task PrzyznajAsync_NieistniejacyUczestnik_ZwracaNiepowodzenie()
    {
        DodajWydarzenie();

        var wynik = await _serwis.PrzyznajAsync(Guid.NewGuid(), 5, "Host");

        Assert.False(wynik.Sukces);
    }

    /// <summary>
    /// A participant who is in the waiting room but holds no slot must be refused.
    /// </summary>
    [Fact]
    public async Task PrzyznajAsync_UczestnikNieNaScenie_ZwracaNiepowodzenie()
    {
        var wydarzenie = DodajWydarzenie();
        // Świadomie bez DodajUczestnikaNaScenie — uczestnik stoi dopiero w poczekalni.
        var uczestnikWPoczekalni = UczestnikOczekujacy.Dolacz(wydarzenie.Id, "WPoczekalni");
        _repozytoriumPoczekalni.Dodaj(uczestnikWPoczekalni);

        var wynik = await _serwis.PrzyznajAsync(uczestnikWPoczekalni.Id, 5, "Host");

        Assert.False(wynik.Sukces);
        // Zero LiveKit calls shows the refusal happens before any permission change is sent.
        Assert.Equal(0, _serwisAdministracjiLiveKit.LiczbaWywolan);
    }

    /// <summary>
    /// Happy path: slot 3 and nick Ala come from the stage data, and a 5-second grant sets an end
    /// time.
    /// </summary>
    [Fact]
    public async Task PrzyznajAsync_PoprawneDane_PrzyznajeIWolaLiveKitZKamera_I_Mikrofonem()
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnik = DodajUczestnikaNaScenie(wydarzenie.Id, 3, "Ala");

        var wynik = await _serwis.PrzyznajAsync(uczestnik.Id, 5, "PiotrHost");

        Assert.True(wynik.Sukces);
        Assert.Equal(3, wynik.Dane!.NumerSlotu);
        Assert.Equal("Ala", wynik.Dane.Nick);
        Assert.NotNull(wynik.Dane.KoniecUtc);
        // Works because the event fake returns the very instance created in DodajWydarzenie.
        Assert.Equal(uczestnik.Id, wydarzenie.AktywnyMikrofonUczestnikId);

        Assert.Equal(1, _serwisAdministracjiLiveKit.LiczbaWywolan);
        Assert.Equal(uczestnik.LiveKitIdentity, _serwisAdministracjiLiveKit.OstatniaTozsamosc);
        Assert.Equal(PokojGlowny, _serwisAdministracjiLiveKit.OstatniPokoj);
        // true means the grant asked LiveKit to enable the microphone.
        Assert.True(_serwisAdministracjiLiveKit.OstatniMikrofonWlaczony);

        // Exactly one history entry; it stays open (no actual end) while the grant is running.
        var historia = Assert.Single(_repozytoriumHistoriiMikrofonu.Wpisy);
        Assert.Equal(uczestnik.Id, historia.UczestnikOczekujacyId);
        Assert.Equal(5, historia.CzasSekundy);
        Assert.Equal("PiotrHost", historia.PrzyznalHostNick);
        Assert.Null(historia.KoniecFaktycznyUtc);
    }

    /// <summary>
    /// Only one active microphone per event; a second grant fails and ownership stays with the
    /// first participant.
    /// </summary>
    [Fact]
    public async Task PrzyznajAsync_GdyJuzKtosMaMikrofon_ZwracaNiepowodzenie()
    {
        var wydarzenie = DodajWydarzenie();
        var pierwszy = DodajUczestnikaNaScenie(wydarzenie.Id, 1, "Pierwszy");
        var drugi = DodajUczestnikaNaScenie(wydarzenie.Id, 2, "Drugi");
        await _serwis.PrzyznajAsync(pierwszy.Id, 5, "Host");

        var wynik = await _serwis.PrzyznajAsync(drugi.Id, 5, "Host");

        Assert.False(wynik.Sukces);
        Assert.Equal(pierwszy.Id, wydarzenie.AktywnyMikrofonUczestnikId);
    }

    /// <summary>
    /// Revoking an active grant clears the event's holder and returns a state with no end time.
    /// </summary>
    [Fact]
    public async Task PrzerwijAsync_AktywnyMikrofon_OdbieraIWolaLiveKitBezMikrofonu()
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnik = DodajUczestnikaNaScenie(wydarzenie.Id, 1, "Ala");
        await _serwis.PrzyznajAsync(uczestnik.Id, 5, "Host");

        var wynik = await _serwis.PrzerwijAsync(uczestnik.Id);

        Assert.True(wynik.Sukces);
        Assert.Null(wynik.Dane!.KoniecUtc);
        Assert.Null(wydarzenie.AktywnyMikrofonUczestnikId);

        // Two calls: one from the grant and one from the revoke, and the last one disables the
        // microphone.
        Assert.Equal(2, _serwisAdministracjiLiveKit.LiczbaWywolan);
        Assert.False(_serwisAdministracjiLiveKit.OstatniMikrofonWlaczony);

        // Still a single entry, so revoking closes the existing entry instead of adding a new one.
        var historia = Assert.Single(_repozytoriumHistoriiMikrofonu.Wpisy);
        Assert.NotNull(historia.KoniecFaktycznyUtc);
    }

    /// <summary>
    /// Revoking when nobody holds the microphone still succeeds, returns an empty state and sends
    /// nothing to LiveKit.
    /// </summary>
    [Fact]
    public async Task PrzerwijAsync_NiktNieMaAktywnegoMikrofonu_JestIdempotentne()
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnik = DodajUczestnikaNaScenie(wydarzenie.Id, 1);

        var wynik = await _serwis.PrzerwijAsync(uczestnik.Id);

        Assert.True(wynik.Sukces);
        Assert.Null(wynik.Dane!.NumerSlotu);
        Assert.Equal(0, _serwisAdministracjiLiveKit.LiczbaWywolan);
    }

    /// <summary>
    /// Revoking a participant who is not the holder succeeds but must not touch the first
    /// participant's grant.
    /// </summary>
    [Fact]
    public async Task PrzerwijAsync_InnyUczestnikNizAktywny_NieRuszaAktywnegoMikrofonu()
    {
        var wydarzenie = DodajWydarzenie();
        var pierwszy = DodajUczestnikaNaScenie(wydarzenie.Id, 1, "Pierwszy");
        var drugi = DodajUczestnikaNaScenie(wydarzenie.Id, 2, "Drugi");
        await _serwis.PrzyznajAsync(pierwszy.Id, 5, "Host");

        var wynik = await _serwis.PrzerwijAsync(drugi.Id);

        Assert.True(wynik.Sukces);
        Assert.Equal(pierwszy.Id, wydarzenie.AktywnyMikrofonUczestnikId);
    }

    /// <summary>
    /// With an event but no grant, the expiry check has nothing to report and returns null.
    /// </summary>
    [Fact]
    public async Task SprawdzIOdbierzWygasleAsync_BrakAktywnegoMikrofonu_ZwracaNull()
    {
        DodajWydarzenie();

        var wynik = await _serwis.SprawdzIOdbierzWygasleAsync();

        Assert.Null(wynik);
    }

    /// <summary>
    /// A 5-second grant checked right away has not expired, so the check returns null and the
    /// holder is kept.
    /// </summary>
    [Fact]
    public async Task SprawdzIOdbierzWygasleAsync_JeszczeNieWygasl_ZwracaNullINieRuszaStanu()
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnik = DodajUczestnikaNaScenie(wydarzenie.Id, 1);
        await _serwis.PrzyznajAsync(uczestnik.Id, 5, "Host");

        var wynik = await _serwis.SprawdzIOdbierzWygasleAsync();

        Assert.Null(wynik);
        Assert.Equal(uczestnik.Id, wydarzenie.AktywnyMikrofonUczestnikId);
    }

    /// <summary>
    /// A 1-second grant followed by a 1300 ms sleep leaves a 300 ms margin past the end time on the
    /// real clock.
    /// </summary>
    [Fact]
    public async Task SprawdzIOdbierzWygasleAsync_PoUplywieCzasu_OdbieraMikrofonRealnie()
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnik = DodajUczestnikaNaScenie(wydarzenie.Id, 2, "Bartek");
        await _serwis.PrzyznajAsync(uczestnik.Id, 1, "Host");

        // Realne odliczanie czasu — bez ręcznego sterowania zegarem.
        Thread.Sleep(1300);

        var wynik = await _serwis.SprawdzIOdbierzWygasleAsync();

        Assert.NotNull(wynik);
        // The returned state still names the revoked holder (slot 2, Bartek), while both
        // active-microphone fields on the event are cleared.
        Assert.Equal(2, wynik.NumerSlotu);
        Assert.Equal("Bartek", wynik.Nick);
        Assert.Null(wynik.KoniecUtc);
        Assert.Null(wydarzenie.AktywnyMikrofonUczestnikId);
        Assert.Null(wydarzenie.AktywnyMikrofonKoniecUtc);

        // Grant plus expiry gives two LiveKit calls, and the last one turns the microphone off.
        Assert.Equal(2, _serwisAdministracjiLiveKit.LiczbaWywolan);
        Assert.False(_serwisAdministracjiLiveKit.OstatniMikrofonWlaczony);

        var historia = Assert.Single(_repozytoriumHistoriiMikrofonu.Wpisy);
        Assert.NotNull(historia.KoniecFaktycznyUtc);

        // Drugie sprawdzenie nie odbiera już niczego (mikrofon przestał istnieć).
        var drugieSprawdzenie = await _serwis.SprawdzIOdbierzWygasleAsync();
        Assert.Null(drugieSprawdzenie);
    }

    /// <summary>
    /// With no event at all, the state query reports success with every field null instead of an
    /// error.
    /// </summary>
    [Fact]
    public async Task PobierzStanAsync_BrakWydarzenia_ZwracaPustyStanNieBlad()
    {
        var wynik = await _serwis.PobierzStanAsync();

        Assert.True(wynik.Sukces);
        Assert.Null(wynik.Dane!.NumerSlotu);
        Assert.Null(wynik.Dane.Nick);
        Assert.Null(wynik.Dane.KoniecUtc);
    }

    /// <summary>
    /// A 10-second grant is long enough that the state read right after it still shows slot 4,
    /// Celina and an end time.
    /// </summary>
    [Fact]
    public async Task PobierzStanAsync_AktywnyMikrofon_ZwracaNumerSlotuNickIKoniec()
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnik = DodajUczestnikaNaScenie(wydarzenie.Id, 4, "Celina");
        await _serwis.PrzyznajAsync(uczestnik.Id, 10, "Host");

        var wynik = await _serwis.PobierzStanAsync();

        Assert.True(wynik.Sukces);
        Assert.Equal(4, wynik.Dane!.NumerSlotu);
        Assert.Equal("Celina", wynik.Dane.Nick);
        Assert.NotNull(wynik.Dane.KoniecUtc);
    }

    // --- fejki zależności -----------------------------------------------------------

    private sealed class FejkRepozytoriumWydarzen : IRepozytoriumWydarzen
    {
        /// <summary>
        /// Kept in insertion order; nothing is persisted beyond this list.
        /// </summary>
        private readonly List<Wydarzenie> _wydarzenia = new();

        /// <summary>
        /// "Latest" means the last one added, not the newest by date; null when the list is empty.
        /// </summary>
        public Task<Wydarzenie?> PobierzOstatnieAsync(CancellationToken token = default) =>
            Task.FromResult(_wydarzenia.LastOrDefault());

        /// <summary>
        /// SingleOrDefault throws if two events share an id, so each test must add an event only
        /// once.
        /// </summary>
        public Task<Wydarzenie?> ZnajdzPoIdAsync(Guid id, CancellationToken token = default) =>
            Task.FromResult(_wydarzenia.SingleOrDefault(w => w.Id == id));

        public void Dodaj(Wydarzenie wydarzenie) => _wydarzenia.Add(wydarzenie);
    }

    private sealed class FejkRepozytoriumPoczekalni : IRepozytoriumPoczekalni
    {
        private readonly List<UczestnikOczekujacy> _uczestnicy = new();

        public Task<UczestnikOczekujacy?> ZnajdzPoIdAsync(Guid id, CancellationToken token = default) =>
            Task.FromResult(_uczestnicy.SingleOrDefault(u => u.Id == id));

        /// <summary>
        /// Filters on the Oczekuje status, so it only returns participants with that status.
        /// </summary>
        public Task<List<UczestnikOczekujacy>> PobierzOczekujacychDlaWydarzeniaAsync(Guid wydarzenieId, CancellationToken token = default) =>
            Task.FromResult(_uczestnicy
                .Where(u => u.WydarzenieId == wydarzenieId && u.Status == Domain.Enumy.StatusUczestnikaOczekujacego.Oczekuje)
                .ToList());

        public void Dodaj(UczestnikOczekujacy uczestnik) => _uczestnicy.Add(uczestnik);
    }

    private sealed class FejkRepozytoriumSceny : IRepozytoriumSceny
    {
        private readonly FejkRepozytoriumPoczekalni _repozytoriumPoczekalni;
        private readonly List<SlotSceny> _sloty = new();

        public FejkRepozytoriumSceny(FejkRepozytoriumPoczekalni repozytoriumPoczekalni) =>
            _repozytoriumPoczekalni = repozytoriumPoczekalni;

        /// <summary>
        /// Matches on both event and slot number; SingleOrDefault throws if a test adds the same
        /// slot twice.
        /// </summary>
        public Task<SlotSceny?> ZnajdzPoNumerzeAsync(Guid wydarzenieId, int numerSlotu, CancellationToken token = default) =>
            Task.FromResult(_sloty.SingleOrDefault(s => s.WydarzenieId == wydarzenieId && s.NumerSlotu == numerSlotu));

        public Task<SlotSceny?> ZnajdzPoUczestnikuAsync(Guid wydarzenieId, Guid uczestnikOczekujacyId, CancellationToken token = default) =>
            Task.FromResult(_sloty.SingleOrDefault(s => s.WydarzenieId == wydarzenieId && s.UczestnikOczekujacyId == uczestnikOczekujacyId));

        /// <summary>
        /// A slot counts as occupied only when it has a participant id.
        /// </summary>
        public Task<List<SlotSceny>> PobierzZajeteDlaWydarzeniaAsync(Guid wydarzenieId, CancellationToken token = default) =>
            Task.FromResult(_sloty
                .Where(s => s.WydarzenieId == wydarzenieId && s.UczestnikOczekujacyId.HasValue)
                .ToList());

        /// <summary>
        /// Returns occupied slots in ascending slot order, each paired with the participant's nick.
        /// Every occupied slot's participant must exist in the shared waiting-room fake, or the
        /// null-forgiving access throws.
        /// </summary>
        public async Task<List<SlotScenyDto>> PobierzZajeteZNickamiAsync(Guid wydarzenieId, CancellationToken token = default)
        {
            var wynik = new List<SlotScenyDto>();
            foreach (var slot in _sloty.Where(s => s.WydarzenieId == wydarzenieId && s.UczestnikOczekujacyId.HasValue).OrderBy(s => s.NumerSlotu))
            {
                var uczestnik = await _repozytoriumPoczekalni.ZnajdzPoIdAsync(slot.UczestnikOczekujacyId!.Value, token);
                wynik.Add(new SlotScenyDto(slot.NumerSlotu, uczestnik!.Nick));
            }
            return wynik;
        }

        public void Dodaj(SlotSceny slot) => _sloty.Add(slot);
    }

    private sealed class FejkRepozytoriumHistoriiMikrofonu : IRepozytoriumHistoriiMikrofonu
    {
        private readonly List<HistoriaMikrofonu> _wpisy = new();

        /// <summary>
        /// Read-only view for assertions; the service adds entries through Dodaj.
        /// </summary>
        public IReadOnlyList<HistoriaMikrofonu> Wpisy => _wpisy;

        public void Dodaj(HistoriaMikrofonu wpis) => _wpisy.Add(wpis);

        /// <summary>
        /// An entry is open while it has no actual end; if there are several, the one with the
        /// latest start wins.
        /// </summary>
        public Task<HistoriaMikrofonu?> ZnajdzOtwartyAsync(Guid wydarzenieId, Guid uczestnikOczekujacyId, CancellationToken token = default) =>
            Task.FromResult(_wpisy
                .Where(h => h.WydarzenieId == wydarzenieId && h.UczestnikOczekujacyId == uczestnikOczekujacyId && !h.KoniecFaktycznyUtc.HasValue)
                .OrderByDescending(h => h.StartUtc)
                .FirstOrDefault());
    }

    /// <summary>
    /// Saves nothing and reports zero rows; tests check the in-memory objects the service changed,
    /// not stored data.
    /// </summary>
    private sealed class FejkJednostkaPracy : IJednostkaPracy
    {
        public Task<int> ZapiszZmianyAsync(CancellationToken token = default) => Task.FromResult(0);
    }

    /// <summary>
    /// Zliczający fejk serwisu administracji LiveKit — zapamiętuje liczbę wywołań
    /// i parametry ostatniego wywołania.
    /// </summary>
    private sealed class FejkSerwisAdministracjiLiveKit : ISerwisAdministracjiLiveKit
    {
        /// <summary>
        /// Counts only calls to UstawUprawnieniaMikrofonuAsync, which is why grant plus revoke
        /// gives 2.
        /// </summary>
        public int LiczbaWywolan { get; private set; }
        public string? OstatniaTozsamosc { get; private set; }
        public string? OstatniPokoj { get; private set; }
        /// <summary>
        /// Nullable so that "never called" can be told apart from a call that disabled the
        /// microphone.
        /// </summary>
        public bool? OstatniMikrofonWlaczony { get; private set; }

        public Task UstawUprawnieniaMikrofonuAsync(string identity, string nazwaPokoju, bool mikrofonWlaczony, CancellationToken token = default)
        {
            LiczbaWywolan++;
            OstatniaTozsamosc = identity;
            OstatniPokoj = nazwaPokoju;
            OstatniMikrofonWlaczony = mikrofonWlaczony;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Records nothing, so calls to this method do not affect LiczbaWywolan or the "last call"
        /// properties.
        /// </summary>
        public Task OdbierzUprawnieniaScenyAsync(string identity, string nazwaPokoju, CancellationToken token = default) =>
            Task.CompletedTask;
    }
}
