/*
 * Unit tests that drive SerwisSceny, which handles stage slots and LiveKit identities for an
 * event, through in-memory repositories and recording LiveKit services, so each assertion can read
 * entity state and recorded calls directly. The constructor wires every dependency into one
 * service instance, and helper methods seed an event and waiting participants with hashed session
 * secrets before each scenario. The repositories hand back the same object references they store,
 * and the unit of work saves nothing. Status changes made by the service are therefore visible on
 * the test's own entity variables. LiveKit effects are checked through the token generator's last
 * arguments and the list of stage-permission revocations.
 */
using Microsoft.Extensions.Logging.Abstractions;
using OblaRo.Application.DTO;
using OblaRo.Application.Interfejsy;
using OblaRo.Application.Komendy;
using OblaRo.Application.Serwisy;
using OblaRo.Domain.Encje;
using OblaRo.Domain.Enumy;
using OblaRo.Infrastructure.Autoryzacja;
using Xunit;

// Celem jest sprawdzenie, że serwis sceny jest NIEUZALEŻNIONY od LiveKita:
// operuje na slotach (w bazie) i tożsamościach LiveKit, a faktyczne LiveKitowe akcje
// (wygenerowanie tokenu / zmiana uprawnień mikrofonu) są dostarczone jako sztucznie
// podstawione zależności (fejkowe repozytoria i fejkowe serwisy LiveKit).

namespace OblaRo.Tests.Unit;

/// <summary>
/// xUnit constructs a new instance of this class for every test, so the in-memory lists below start
/// empty in each scenario and no state carries over between tests.
/// </summary>
public class SerwisScenyTests
{
    /// <summary>
    /// Room name the service is configured with; tests assert that both token issuing and
    /// stage-permission revocation target exactly this room.
    /// </summary>
    private const string PokojGlowny = "impreza-glowna";
    /// <summary>
    /// Passed to the service and expected back unchanged in the Url of an issued stage token.
    /// </summary>
    private const string UrlLiveKit = "wss://przyklad.livekit.cloud";

    private readonly FejkRepozytoriumWydarzen _repozytoriumWydarzen = new();
    private readonly FejkRepozytoriumPoczekalni _repozytoriumPoczekalni = new();
    /// <summary>
    /// Assigned in the constructor rather than inline because it needs the waiting-room repository
    /// field, which a field initializer cannot reference.
    /// </summary>
    private readonly FejkRepozytoriumSceny _repozytoriumSceny;
    private readonly FejkSerwisTokenowLiveKit _serwisTokenowLiveKit = new();
    private readonly FejkSerwisAdministracjiLiveKit _serwisAdministracjiLiveKit = new();
    /// <summary>
    /// The hashing service from the Infrastructure layer is used as is, so secret checks in the
    /// status and token tests run through real hashing.
    /// </summary>
    private readonly IUslugaHaszowaniaSekretowSesji _uslugaHaszowaniaSekretowSesji = new UslugaHaszowaniaSekretowSesji();
    private readonly SerwisSceny _serwis;

    public SerwisScenyTests()
    {
        // The stage repository shares this waiting-room repository instance so that
        // PobierzZajeteZNickamiAsync can resolve the nicks of participants the tests added.
        _repozytoriumSceny = new FejkRepozytoriumSceny(_repozytoriumPoczekalni);
        // The unit of work returns 0 and persists nothing, so the service's changes survive only
        // as mutations of the objects held in the in-memory lists.
        _serwis = new SerwisSceny(
            _repozytoriumWydarzen,
            _repozytoriumPoczekalni,
            _repozytoriumSceny,
            _serwisTokenowLiveKit,
            _serwisAdministracjiLiveKit,
            _uslugaHaszowaniaSekretowSesji,
            new FejkJednostkaPracy(),
            UrlLiveKit,
            PokojGlowny,
            NullLogger<SerwisSceny>.Instance);
    }

    /// <summary>
    /// Seeds one event; the events repository's PobierzOstatnieAsync returns the last one added, so
    /// a test that adds a single event makes it the latest.
    /// </summary>
    private Wydarzenie DodajWydarzenie()
    {
        var wydarzenie = Wydarzenie.Utworz("Testowa impreza");
        _repozytoriumWydarzen.Dodaj(wydarzenie);
        return wydarzenie;
    }

    /// <summary>
    /// Creates a waiting participant with a freshly hashed session secret and discards the
    /// plaintext; tests that need a valid secret call OdtworzSekretDlaOstatniegoUczestnika
    /// afterwards, which overwrites this hash.
    /// </summary>
    private UczestnikOczekujacy DodajUczestnika(Guid wydarzenieId, string nick = "Gosc")
    {
        var uczestnik = UczestnikOczekujacy.Dolacz(wydarzenieId, nick);
        var sekret = _uslugaHaszowaniaSekretowSesji.WygenerujSekret();
        uczestnik.UstawSekretSesji(_uslugaHaszowaniaSekretowSesji.Haszuj(uczestnik, sekret));
        _repozytoriumPoczekalni.Dodaj(uczestnik);
        return uczestnik;
    }

    [Fact]
    public async Task PrzypiszSlotAsync_NumerSlotuPozaZakresemUkladu_ZwracaNiepowodzenie()
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnik = DodajUczestnika(wydarzenie.Id);

        // Slot 5 is one past the positions of the default layout, so the call must fail and leave
        // the participant in Oczekuje.
        var wynik = await _serwis.PrzypiszSlotAsync(5, uczestnik.Id);

        Assert.False(wynik.Sukces);
        Assert.Equal(StatusUczestnikaOczekujacego.Oczekuje, uczestnik.Status);
    }

    [Fact]
    public async Task PrzypiszSlotAsync_NumerSlotuWZakresie_PrzypisujeIWpuszczaNaScene()
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnik = DodajUczestnika(wydarzenie.Id);

        var wynik = await _serwis.PrzypiszSlotAsync(4, uczestnik.Id); // domyślny układ: 4 pozycje

        Assert.True(wynik.Sukces);
        Assert.Equal(StatusUczestnikaOczekujacego.NaScenie, uczestnik.Status);
        Assert.Single(wynik.Dane!.Sloty);
        Assert.Equal(4, wynik.Dane.Sloty[0].NumerSlotu);
        Assert.Equal(uczestnik.Nick, wynik.Dane.Sloty[0].Nick);
    }

    [Fact]
    public async Task PrzypiszSlotAsync_UczestnikNieOczekuje_ZwracaNiepowodzenie()
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnik = DodajUczestnika(wydarzenie.Id);
        // A rejected participant no longer has the Oczekuje status, which is the precondition for
        // slot assignment.
        uczestnik.Odrzuc();

        var wynik = await _serwis.PrzypiszSlotAsync(1, uczestnik.Id);

        Assert.False(wynik.Sukces);
    }

    [Fact]
    public async Task PrzypiszSlotAsync_SlotZajetyPrzezInnego_ZwalniaPoprzedniegoUczestnika()
    {
        var wydarzenie = DodajWydarzenie();
        var pierwszy = DodajUczestnika(wydarzenie.Id, "Ala");
        var drugi = DodajUczestnika(wydarzenie.Id, "Bartek");

        // Ala takes slot 1 first; assigning Bartek to the same slot must displace her rather than
        // fail.
        await _serwis.PrzypiszSlotAsync(1, pierwszy.Id);
        var wynik = await _serwis.PrzypiszSlotAsync(1, drugi.Id);

        Assert.True(wynik.Sukces);
        Assert.Equal(StatusUczestnikaOczekujacego.Oczekuje, pierwszy.Status);
        Assert.Equal(StatusUczestnikaOczekujacego.NaScenie, drugi.Status);

        // Slot 1 należy już do Bartka, Ala jest znowu w oczekiwaniu.
        Assert.Single(wynik.Dane!.Sloty);
        Assert.Equal("Bartek", wynik.Dane.Sloty[0].Nick);
        // Faktyczna LiveKitowa akcja: zabranie uprawnień sceny zwolnionego uczestnika.
        var odebrane = Assert.Single(_serwisAdministracjiLiveKit.WywolaniaOdbierzUprawnieniaSceny);
        // Item1 is the Identity element of the recorded (Identity, NazwaPokoju) tuple.
        Assert.Equal(pierwszy.LiveKitIdentity, odebrane.Item1);
    }

    [Fact]
    public async Task PrzypiszSlotAsync_TenSamUczestnikTenSamSlot_JestNoOp()
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnik = DodajUczestnika(wydarzenie.Id);
        // The first assignment puts the participant on the stage. Repeating it with the same slot
        // must still succeed, with exactly one occupied slot.
        await _serwis.PrzypiszSlotAsync(1, uczestnik.Id);

        var wynik = await _serwis.PrzypiszSlotAsync(1, uczestnik.Id); // powtórzenie — no-op

        Assert.True(wynik.Sukces);
        Assert.Equal(StatusUczestnikaOczekujacego.NaScenie, uczestnik.Status);
        Assert.Single(wynik.Dane!.Sloty);
    }

    [Fact]
    public async Task ZmienUkladAsync_ZwalniaSieroceSlotyPonadNowyLimit()
    {
        var wydarzenie = DodajWydarzenie();
        // Widening the layout first makes slot 6 a valid target for the assignment below.
        await _serwis.ZmienUkladAsync(UkladSceny.OsmWRzedzie);

        var uczestnikNaSlocie6 = DodajUczestnika(wydarzenie.Id, "Slot6");
        await _serwis.PrzypiszSlotAsync(6, uczestnikNaSlocie6.Id);

        // Shrinking back to four positions leaves slot 6 above the limit, since 6 > 4. Its
        // occupant returns to Oczekuje, no occupied slots remain and exactly one revocation is
        // recorded.
        var wynik = await _serwis.ZmienUkladAsync(UkladSceny.CzteryWRzedzie);

        Assert.True(wynik.Sukces);
        Assert.Equal(StatusUczestnikaOczekujacego.Oczekuje, uczestnikNaSlocie6.Status);
        Assert.Empty(wynik.Dane!.Sloty);
        // Faktyczna LiveKitowa akcja: zabranie uprawnień sceny zwolnionego uczestnika z głównego pokoju.
        var odebrane = Assert.Single(_serwisAdministracjiLiveKit.WywolaniaOdbierzUprawnieniaSceny);
        Assert.Equal(uczestnikNaSlocie6.LiveKitIdentity, odebrane.Item1);
        Assert.Equal(PokojGlowny, odebrane.Item2);
    }

    [Fact]
    public async Task ZmienUkladAsync_ZachowujeSlotyWGranicachNowegoUkladu()
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnikNaSlocie2 = DodajUczestnika(wydarzenie.Id, "Slot2");
        await _serwis.PrzypiszSlotAsync(2, uczestnikNaSlocie2.Id);

        // Slot 2 lies within the new layout's range, so the occupant stays on the stage and the
        // slot stays occupied.
        var wynik = await _serwis.ZmienUkladAsync(UkladSceny.SescWLukUshape);

        Assert.True(wynik.Sukces);
        Assert.Equal(StatusUczestnikaOczekujacego.NaScenie, uczestnikNaSlocie2.Status);
        Assert.Single(wynik.Dane!.Sloty);
    }

    [Fact]
    public async Task ZwolnijSlotAsync_UczestnikWracaDoOczekiwania()
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnik = DodajUczestnika(wydarzenie.Id);
        await _serwis.PrzypiszSlotAsync(1, uczestnik.Id);

        // Releasing slot 1 returns the participant to Oczekuje. The occupied list comes back empty
        // because the in-memory scene repository reports only slots that carry a participant id.
        var wynik = await _serwis.ZwolnijSlotAsync(1);

        Assert.True(wynik.Sukces);
        Assert.Equal(StatusUczestnikaOczekujacego.Oczekuje, uczestnik.Status);
        Assert.Empty(wynik.Dane!.Sloty);
    }

    [Fact]
    public async Task ZwolnijSlotAsync_PustySlot_JestIdempotentny()
    {
        // An event exists but no slot is assigned; releasing an empty slot must succeed and must
        // not trigger any LiveKit revocation.
        DodajWydarzenie();
        var wynik = await _serwis.ZwolnijSlotAsync(3); // slot nigdy nieprzypisany
        Assert.True(wynik.Sukces);
        Assert.Empty(_serwisAdministracjiLiveKit.WywolaniaOdbierzUprawnieniaSceny);
    }

    [Fact]
    public async Task ZwolnijSlotAsync_ZajetySlot_TwardoOdbieraUprawnieniaWLiveKit()
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnik = DodajUczestnika(wydarzenie.Id, "Bartek");
        await _serwis.PrzypiszSlotAsync(1, uczestnik.Id);

        var wynik = await _serwis.ZwolnijSlotAsync(1);

        Assert.True(wynik.Sukces);
        var odebrane = Assert.Single(_serwisAdministracjiLiveKit.WywolaniaOdbierzUprawnieniaSceny);
        Assert.Equal(uczestnik.LiveKitIdentity, odebrane.Item1);
        Assert.Equal(PokojGlowny, odebrane.Item2);
    }

    [Fact]
    public async Task PobierzStatusUczestnikaAsync_PoprawnySekret_ZwracaStatus()
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnik = DodajUczestnika(wydarzenie.Id);
        // The returned plaintext matches the hash now stored on the entity, so it is a valid
        // secret for the status call.
        var sekret = OdtworzSekretDlaOstatniegoUczestnika(uczestnik);

        var wynik = await _serwis.PobierzStatusUczestnikaAsync(uczestnik.Id, sekret);

        Assert.True(wynik.Sukces);
        Assert.Equal(StatusUczestnikaOczekujacego.Oczekuje, wynik.Dane!.Status);
    }

    [Fact]
    public async Task PobierzStatusUczestnikaAsync_ZlySekret_ZwracaNiepowodzenie()
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnik = DodajUczestnika(wydarzenie.Id);

        // Any string that does not match the stored hash must yield failure with no data.
        var wynik = await _serwis.PobierzStatusUczestnikaAsync(uczestnik.Id, "zly-sekret-atakujacego");

        Assert.False(wynik.Sukces);
        Assert.Null(wynik.Dane);
    }

    [Fact]
    public async Task PobierzStatusUczestnikaAsync_NieznanyUczestnik_ZwracaNiepowodzenieNieNRE()
    {
        // A random Guid matches no participant, so the call must report failure instead of
        // throwing a NullReferenceException.
        var wynik = await _serwis.PobierzStatusUczestnikaAsync(Guid.NewGuid(), "cokolwiek");
        Assert.False(wynik.Sukces);
    }

    [Fact]
    public async Task PobierzStatusUczestnikaAsync_TenUczestnikMaMikrofon_ZwracaMikrofonAktywnyZKoncem()
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnik = DodajUczestnika(wydarzenie.Id);
        var sekret = OdtworzSekretDlaOstatniegoUczestnika(uczestnik);
        // The microphone is granted on the event object itself. The events repository returns that
        // same reference, so the service sees the grant without any save.
        wydarzenie.PrzyznajMikrofon(uczestnik.Id, 5);

        var wynik = await _serwis.PobierzStatusUczestnikaAsync(uczestnik.Id, sekret);

        Assert.True(wynik.Sukces);
        Assert.True(wynik.Dane!.MikrofonAktywny);
        // The end time reported to the participant must equal the event's
        // AktywnyMikrofonKoniecUtc.
        Assert.Equal(wydarzenie.AktywnyMikrofonKoniecUtc, wynik.Dane.MikrofonKoniecUtc);
    }

    [Fact]
    public async Task PobierzStatusUczestnikaAsync_MikrofonMaKtosInny_ZwracaMikrofonNieaktywny()
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnik = DodajUczestnika(wydarzenie.Id, "Ja");
        var inny = DodajUczestnika(wydarzenie.Id, "Ktos Inny");
        var sekret = OdtworzSekretDlaOstatniegoUczestnika(uczestnik);
        wydarzenie.PrzyznajMikrofon(inny.Id, 5); // mikrofon ma ktoś inny, nie ja

        var wynik = await _serwis.PobierzStatusUczestnikaAsync(uczestnik.Id, sekret);

        Assert.True(wynik.Sukces);
        Assert.False(wynik.Dane!.MikrofonAktywny);
        // When another participant holds the microphone, no end time is exposed to this one.
        Assert.Null(wynik.Dane.MikrofonKoniecUtc);
    }

    [Fact]
    public async Task WydajTokenScenyAsync_ZlySekret_OdmawiaTokenu()
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnik = DodajUczestnika(wydarzenie.Id);
        // The participant is on the stage, so only the wrong secret can cause the refusal.
        await _serwis.PrzypiszSlotAsync(1, uczestnik.Id);

        var wynik = await _serwis.WydajTokenScenyAsync(new TokenScenyKomenda(uczestnik.Id, "zly-sekret"));

        Assert.False(wynik.Sukces);
        Assert.Null(wynik.Dane);
    }

    [Fact]
    public async Task WydajTokenScenyAsync_StatusNieNaScenie_OdmawiaTokenu()
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnik = DodajUczestnika(wydarzenie.Id); // nadal Oczekuje, nie NaScenie
        var sekret = OdtworzSekretDlaOstatniegoUczestnika(uczestnik);

        // The secret is valid, so only the Oczekuje status can cause the refusal.
        var wynik = await _serwis.WydajTokenScenyAsync(new TokenScenyKomenda(uczestnik.Id, sekret));

        Assert.False(wynik.Sukces);
        Assert.Null(wynik.Dane);
    }

    [Fact]
    public async Task WydajTokenScenyAsync_PoprawnySekretIStatusNaScenie_WydajeTokenDoPokojuGlownego()
    {
        var wydarzenie = DodajWydarzenie();
        var uczestnik = DodajUczestnika(wydarzenie.Id);
        var sekret = OdtworzSekretDlaOstatniegoUczestnika(uczestnik);
        // Here both conditions hold: the secret matches the stored hash and the status becomes
        // NaScenie.
        await _serwis.PrzypiszSlotAsync(1, uczestnik.Id);

        var wynik = await _serwis.WydajTokenScenyAsync(new TokenScenyKomenda(uczestnik.Id, sekret));

        Assert.True(wynik.Sukces);
        // token-testowy is the fixed value returned by FejkSerwisTokenowLiveKit. The recorded room
        // and identity show that the token targets the main room for this participant's LiveKit
        // identity.
        Assert.Equal("token-testowy", wynik.Dane!.Token);
        Assert.Equal(UrlLiveKit, wynik.Dane.Url);
        Assert.Equal(PokojGlowny, _serwisTokenowLiveKit.OstatniPokoj);
        Assert.Equal(uczestnik.LiveKitIdentity, _serwisTokenowLiveKit.OstatniaTozsamosc);
    }

    /// <summary>
    /// Generates and hashes a new secret for whichever participant is passed, stores the hash on
    /// that entity and returns the plaintext; the method does not look up any most recent
    /// participant.
    /// </summary>
    private string OdtworzSekretDlaOstatniegoUczestnika(UczestnikOczekujacy uczestnik)
    {
        // Jawny sekret nie jest przechowywany poza haszem — ustawiamy na encji nowy sekret i zwracamy go.
        var sekret = _uslugaHaszowaniaSekretowSesji.WygenerujSekret();
        uczestnik.UstawSekretSesji(_uslugaHaszowaniaSekretowSesji.Haszuj(uczestnik, sekret));
        return sekret;
    }

    /// <summary>
    /// In-memory event store; lookups by id use SingleOrDefault, which throws
    /// InvalidOperationException if two events share an id.
    /// </summary>
    private sealed class FejkRepozytoriumWydarzen : IRepozytoriumWydarzen
    {
        private readonly List<Wydarzenie> _wydarzenia = [];

        public Task<Wydarzenie?> PobierzOstatnieAsync(CancellationToken token = default)
            => Task.FromResult(_wydarzenia.LastOrDefault());

        public Task<Wydarzenie?> ZnajdzPoIdAsync(Guid id, CancellationToken token = default)
            => Task.FromResult(_wydarzenia.SingleOrDefault(w => w.Id == id));

        public void Dodaj(Wydarzenie wydarzenie) => _wydarzenia.Add(wydarzenie);
    }

    private sealed class FejkRepozytoriumPoczekalni : IRepozytoriumPoczekalni
    {
        private readonly List<UczestnikOczekujacy> _uczestnicy = [];

        public Task<UczestnikOczekujacy?> ZnajdzPoIdAsync(Guid id, CancellationToken token = default)
            => Task.FromResult(_uczestnicy.SingleOrDefault(u => u.Id == id));

        /// <summary>
        /// Returns only participants of the given event that are still in Oczekuje; participants on
        /// the stage or rejected are filtered out.
        /// </summary>
        public Task<List<UczestnikOczekujacy>> PobierzOczekujacychDlaWydarzeniaAsync(Guid wydarzenieId, CancellationToken token = default)
            => Task.FromResult(_uczestnicy.Where(u => u.WydarzenieId == wydarzenieId && u.Status == StatusUczestnikaOczekujacego.Oczekuje).ToList());

        public void Dodaj(UczestnikOczekujacy uczestnik) => _uczestnicy.Add(uczestnik);
    }

    /// <summary>
    /// In-memory slot store. Lookups use SingleOrDefault, so at most one slot per event and number,
    /// and one per event and participant, may exist; a duplicate makes the lookup throw
    /// InvalidOperationException.
    /// </summary>
    private sealed class FejkRepozytoriumSceny : IRepozytoriumSceny
    {
        private readonly FejkRepozytoriumPoczekalni _repozytoriumPoczekalni;
        private readonly List<SlotSceny> _sloty = [];

        public FejkRepozytoriumSceny(FejkRepozytoriumPoczekalni repozytoriumPoczekalni)
        {
            _repozytoriumPoczekalni = repozytoriumPoczekalni;
        }

        public Task<SlotSceny?> ZnajdzPoNumerzeAsync(Guid wydarzenieId, int numerSlotu, CancellationToken token = default)
            => Task.FromResult(_sloty.SingleOrDefault(s => s.WydarzenieId == wydarzenieId && s.NumerSlotu == numerSlotu));

        public Task<SlotSceny?> ZnajdzPoUczestnikuAsync(Guid wydarzenieId, Guid uczestnikOczekujacyId, CancellationToken token = default)
            => Task.FromResult(_sloty.SingleOrDefault(s => s.WydarzenieId == wydarzenieId && s.UczestnikOczekujacyId == uczestnikOczekujacyId));

        /// <summary>
        /// A slot whose participant id was cleared stays in the list but is not counted as
        /// occupied.
        /// </summary>
        public Task<List<SlotSceny>> PobierzZajeteDlaWydarzeniaAsync(Guid wydarzenieId, CancellationToken token = default)
            => Task.FromResult(_sloty.Where(s => s.WydarzenieId == wydarzenieId && s.UczestnikOczekujacyId.HasValue).ToList());

        /// <summary>
        /// Builds the slot-and-nick view ordered by slot number. Each occupied slot's participant
        /// must exist in the waiting-room repository, otherwise the null-forgiving Nick access
        /// throws.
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

    private sealed class FejkJednostkaPracy : IJednostkaPracy
    {
        /// <summary>
        /// Always reports zero saved rows, so nothing is written.
        /// </summary>
        public Task<int> ZapiszZmianyAsync(CancellationToken token = default) => Task.FromResult(0);
    }

    /// <summary>
    /// Keeps only the arguments of the latest token request, overwriting them on each call, and
    /// always returns the same token string.
    /// </summary>
    private sealed class FejkSerwisTokenowLiveKit : ISerwisTokenowLiveKit
    {
        public string? OstatniaTozsamosc { get; private set; }
        public string? OstatniaNazwaWyswietlana { get; private set; }
        public string? OstatniPokoj { get; private set; }

        public string WygenerujToken(string identity, string nazwaWyswietlana, RolaUzytkownika rola, string nazwaPokoju)
        {
            OstatniaTozsamosc = identity;
            OstatniaNazwaWyswietlana = nazwaWyswietlana;
            OstatniPokoj = nazwaPokoju;
            return "token-testowy";
        }
    }

    private sealed class FejkSerwisAdministracjiLiveKit : ISerwisAdministracjiLiveKit
    {
        /// <summary>
        /// Microphone permission changes complete immediately and are not recorded, so these tests
        /// cannot observe them.
        /// </summary>
        public Task UstawUprawnieniaMikrofonuAsync(string identity, string nazwaPokoju, bool mikrofonWlaczony, CancellationToken token = default)
            => Task.CompletedTask;

        /// <summary>
        /// Each revocation is appended in call order, so tests can assert the exact count, identity
        /// and room.
        /// </summary>
        public Task OdbierzUprawnieniaScenyAsync(string identity, string nazwaPokoju, CancellationToken token = default)
        {
            WywolaniaOdbierzUprawnieniaSceny.Add((identity, nazwaPokoju));
            return Task.CompletedTask;
        }

        public List<(string Identity, string NazwaPokoju)> WywolaniaOdbierzUprawnieniaSceny { get; } = [];
    }
}
