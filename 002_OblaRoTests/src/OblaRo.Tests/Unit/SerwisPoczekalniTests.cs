using Microsoft.Extensions.Logging.Abstractions;
using OblaRo.Application.DTO;
using OblaRo.Application.Interfejsy;
using OblaRo.Application.Komendy;
using OblaRo.Application.Serwisy;
using OblaRo.Domain.Encje;
using OblaRo.Domain.Enumy;
using OblaRo.Infrastructure.Autoryzacja;

namespace OblaRo.Tests.Unit;

/// <summary>
/// Testy jednostkowe samej bramki przed wejściem na wydarzenie.
/// Serwis dostaje wyłącznie fejki portów, więc cała logika odpowiedzi działa w pamięci i nie potrzebuje bazy ani LiveKita.
/// </summary>
public class SerwisPoczekalniTests
{
    private const string PokojPoczekalnia = "impreza-poczekalnia";
    private const string UrlLiveKit = "wss://przyklad.livekit.cloud";

    private readonly SerwisPoczekalni _serwis;
    private readonly FejkRepozytoriumWydarzen _repozytoriumWydarzen = new();
    private readonly FejkRepozytoriumPoczekalni _repozytoriumPoczekalni = new();

    /// <summary>
    /// Usługa hasząca leci z Infrastructure, a nie z fejka: chodzi o to, żeby odcisk zapisywany do fejkowej bazy
    /// był tym samym formatem, który później jest porównywany. Prosty <c>Equals</c> przeszedłby każdy test wpisujący
    /// sekret na sztywno, a zawiódłby dopiero tam, gdzie system żyje naprawdę.
    /// </summary>
    private readonly IUslugaHaszowaniaSekretowSesji _uslugaHaszowaniaSekretowSesji = new UslugaHaszowaniaSekretowSesji();

    public SerwisPoczekalniTests()
    {
        // The hashing service is the real Infrastructure class; only the ports are faked.
        _serwis = new SerwisPoczekalni(
            _repozytoriumWydarzen,
            _repozytoriumPoczekalni,
            new FejkSerwisTokenowLiveKit(),
            _uslugaHaszowaniaSekretowSesji,
            new FejkJednostkaPracy(),
            UrlLiveKit,
            PokojPoczekalnia,
            NullLogger<SerwisPoczekalni>.Instance);

        // Do dołączania potrzebne jest wydarzenie w repozytorium.
        var wydarzenie = Wydarzenie.Utworz("Testowa impreza");
        // Each test gets its own instance, so every test starts with exactly this one event.
        _repozytoriumWydarzen.Dodaj(wydarzenie);
    }

    // Jawny sekret wraca w odpowiedzi dołączenia, a do repozytorium trafia tylko jego odcisk.
    [Fact]
    public async Task DolaczAsync_ZwracaJawnySekretIZapisujeWylacznieJegoHash()
    {
        var wynik = await _serwis.DolaczAsync(new DolaczKomenda("Piotr"));

        Assert.True(wynik.Sukces);
        var sekret = wynik.Dane!.SekretSesji;
        Assert.False(string.IsNullOrWhiteSpace(sekret));

        var zapisany = Assert.Single(_repozytoriumPoczekalni.Uczestnicy);
        Assert.NotNull(zapisany.SekretSesjiHash);
        Assert.NotEqual(sekret, zapisany.SekretSesjiHash); // w bazie wyłącznie odcisk, nie jawny tekst
        // Verifying the stored hash against the returned clear secret proves that both come from
        // the same secret.
        Assert.Equal(WynikWeryfikacjiHasla.Poprawne, _uslugaHaszowaniaSekretowSesji.Weryfikuj(zapisany, zapisany.SekretSesjiHash, sekret));
    }

    // Każde dołączenie dostaje własny sekret, a nie współdzielony literał.
    [Fact]
    public async Task DolaczAsync_KazdeDolaczenieDostajeInnySekret()
    {
        var pierwszy = await _serwis.DolaczAsync(new DolaczKomenda("Ala"));
        var drugi = await _serwis.DolaczAsync(new DolaczKomenda("Bartek"));

        // Secrets are 32 random bytes each, so equal values would need a collision.
        Assert.NotEqual(pierwszy.Dane!.SekretSesji, drugi.Dane!.SekretSesji);
    }

    // ---------------------------------------------------------------
    // FEJKI PORTÓW — proste implementacje w pamięci zamiast biblioteki do mocków.
    // ---------------------------------------------------------------

    private sealed class FejkRepozytoriumWydarzen : IRepozytoriumWydarzen
    {
        private readonly List<Wydarzenie> _wydarzenia = new();

        public Task<Wydarzenie?> PobierzOstatnieAsync(CancellationToken token = default)
            => Task.FromResult(_wydarzenia.LastOrDefault());

        public Task<Wydarzenie?> ZnajdzPoIdAsync(Guid id, CancellationToken token = default)
            => Task.FromResult(_wydarzenia.SingleOrDefault(w => w.Id == id));

        public void Dodaj(Wydarzenie wydarzenie) => _wydarzenia.Add(wydarzenie);
    }

    private sealed class FejkRepozytoriumPoczekalni : IRepozytoriumPoczekalni
    {
        public readonly List<UczestnikOczekujacy> Uczestnicy = new();

        public Task<UczestnikOczekujacy?> ZnajdzPoIdAsync(Guid id, CancellationToken token = default)
            => Task.FromResult(Uczestnicy.SingleOrDefault(u => u.Id == id));

        /// <summary>
        /// Unlike the fake in SerwisMikrofonuTests, this one does not filter by status.
        /// </summary>
        public Task<List<UczestnikOczekujacy>> PobierzOczekujacychDlaWydarzeniaAsync(Guid wydarzenieId, CancellationToken token = default)
            => Task.FromResult(Uczestnicy.Where(u => u.WydarzenieId == wydarzenieId).ToList());

        public void Dodaj(UczestnikOczekujacy uczestnik) => Uczestnicy.Add(uczestnik);
    }

    private sealed class FejkJednostkaPracy : IJednostkaPracy
    {
        public Task<int> ZapiszZmianyAsync(CancellationToken token = default) => Task.FromResult(0);
    }

    private sealed class FejkSerwisTokenowLiveKit : ISerwisTokenowLiveKit
    {
        /// <summary>
        /// A fixed string; these tests never inspect the token contents.
        /// </summary>
        public string WygenerujToken(string identity, string nazwaWyswietlana, RolaUzytkownika rola, string nazwaPokoju)
            => "token-testowy";
    }
}
