using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using static OblaRo.Tests.Integration.FabrykaApi;

namespace OblaRo.Tests.Integration;

/// <summary>
/// Tests share one database. Each creates its own event, and the services act on the latest event,
/// so each test works on fresh state.
/// </summary>
public class MuzykaCzatApiTests : IClassFixture<FabrykaApi>
{
    private readonly FabrykaApi _fabryka;

    public MuzykaCzatApiTests(FabrykaApi fabryka) => _fabryka = fabryka;

    private static async Task<string> DodajNaPlaylisteAsync(HttpClient host, string tytul)
    {
        var utwor = await Json(await host.PostAsJsonAsync("/api/host/muzyka/utwory",
            new { tytul, wykonawca = "Zespol", url = $"https://muzyka.example/{tytul}.mp3", czasTrwaniaMs = 180000 }));
        var id = utwor.GetProperty("id").GetString()!;
        await Json(await host.PostAsJsonAsync("/api/host/muzyka/playlista", new { utworId = id }));
        return id;
    }

    [Fact]
    public async Task Playlista_HostDodajeUtwory_ListaJestWKolejnosciDodania()
    {
        var host = await _fabryka.HostZWydarzeniemAsync();
        await DodajNaPlaylisteAsync(host, "Pierwszy");
        await DodajNaPlaylisteAsync(host, "Drugi");

        var playlista = (await Json(await host.GetAsync("/api/muzyka/playlista"))).EnumerateArray().ToList();
        Assert.Equal(["Pierwszy", "Drugi"], playlista.Select(p => p.GetProperty("utwor").GetProperty("tytul").GetString()));
        // Order numbers start at 0 on an empty playlist.
        Assert.Equal([0, 1], playlista.Select(p => p.GetProperty("kolejnosc").GetInt32()));
    }

    [Fact]
    public async Task Odtwarzanie_HostSteruje_StanPublicznyNadaza_GlosnoscPozaZakresemOdrzucona()
    {
        var host = await _fabryka.HostZWydarzeniemAsync();
        var pierwszy = await DodajNaPlaylisteAsync(host, "A");
        var drugi = await DodajNaPlaylisteAsync(host, "B");
        // An anonymous client checks that the public state follows the host's actions.
        async Task<JsonElement> Stan() => await Json(await _fabryka.CreateClient().GetAsync("/api/muzyka/stan"));

        await Json(await host.PostAsJsonAsync("/api/host/muzyka/odtworz", new { utworId = pierwszy }));
        Assert.Equal("Odtwarza", (await Stan()).GetProperty("stan").GetString());
        await Json(await host.PostAsync("/api/host/muzyka/wstrzymaj", null));
        Assert.Equal("Wstrzymany", (await Stan()).GetProperty("stan").GetString());
        await Json(await host.PostAsync("/api/host/muzyka/nastepny", null));
        Assert.Equal(drugi, (await Stan()).GetProperty("utworId").GetString());
        // Adding A again gives A, B, A. Stopping after the second A only happens because the
        // current position id is tracked. Matching by song id would find the first A and move on
        // to B.
        await Json(await host.PostAsJsonAsync("/api/host/muzyka/playlista", new { utworId = pierwszy }));
        await Json(await host.PostAsync("/api/host/muzyka/nastepny", null));
        await Json(await host.PostAsync("/api/host/muzyka/nastepny", null));
        Assert.Equal("Zatrzymany", (await Stan()).GetProperty("stan").GetString()); // A, B, A: po drugim A koniec kolejki
        await Json(await host.PutAsJsonAsync("/api/host/muzyka/glosnosc", new { wartosc = 0.3f }));
        Assert.Equal(0.3f, (await Stan()).GetProperty("glosnoscMaster").GetSingle());

        // Values above 1.0 are refused with 400 and the volume is left at 0.3.
        var odmowa = await host.PutAsJsonAsync("/api/host/muzyka/glosnosc", new { wartosc = 1.5f });
        Assert.Equal(HttpStatusCode.BadRequest, odmowa.StatusCode);
    }

    [Fact]
    public async Task Czat_GoscWysylaWiadomoscWidocznaWHistorii_PustaOdrzucona()
    {
        await _fabryka.HostZWydarzeniemAsync();
        var gosc = _fabryka.CreateClient();
        var id = (await Json(await gosc.PostAsJsonAsync("/api/czat/dolacz", new { nick = "Ala" }))).GetProperty("uczestnikCzatuId").GetString();

        var pusta = await gosc.PostAsJsonAsync("/api/czat/wiadomosci", new { uczestnikCzatuId = id, tresc = " " });
        Assert.Equal(HttpStatusCode.BadRequest, pusta.StatusCode);
        await Json(await gosc.PostAsJsonAsync("/api/czat/wiadomosci", new { uczestnikCzatuId = id, tresc = "Czesc!" }));

        var wiadomosc = Assert.Single((await Json(await gosc.GetAsync("/api/czat/wiadomosci"))).EnumerateArray());
        Assert.Equal("Czesc!", wiadomosc.GetProperty("tresc").GetString());
        // The public history hides the sender id that the host view below exposes.
        Assert.False(wiadomosc.TryGetProperty("uczestnikCzatuId", out _));
    }

    [Fact]
    public async Task Moderacja_HostWidziNadawceUsuwaWyciszaOdciszaIBanuje()
    {
        var host = await _fabryka.HostZWydarzeniemAsync();
        var gosc = _fabryka.CreateClient();
        var id = (await Json(await gosc.PostAsJsonAsync("/api/czat/dolacz", new { nick = "Bartek" }))).GetProperty("uczestnikCzatuId").GetString();
        Task<HttpResponseMessage> Wyslij() => gosc.PostAsJsonAsync("/api/czat/wiadomosci", new { uczestnikCzatuId = id, tresc = "Hej" });
        await Json(await Wyslij());

        var wiadomosc = Assert.Single((await Json(await host.GetAsync("/api/host/czat/wiadomosci"))).EnumerateArray());
        Assert.Equal(id, wiadomosc.GetProperty("uczestnikCzatuId").GetString());
        (await host.DeleteAsync($"/api/host/czat/wiadomosci/{wiadomosc.GetProperty("id").GetString()}")).EnsureSuccessStatusCode();
        Assert.Empty((await Json(await gosc.GetAsync("/api/czat/wiadomosci"))).EnumerateArray());

        (await host.PostAsync($"/api/host/czat/uczestnicy/{id}/wycisz", null)).EnsureSuccessStatusCode();
        // Mute and ban are recognised only by text in the error body.
        Assert.Contains("wyciszony", await (await Wyslij()).Content.ReadAsStringAsync());
        (await host.PostAsync($"/api/host/czat/uczestnicy/{id}/odcisz", null)).EnsureSuccessStatusCode();
        await Task.Delay(2100); // odstep miedzy wiadomosciami jednego uczestnika
        await Json(await Wyslij());
        (await host.PostAsync($"/api/host/czat/uczestnicy/{id}/zbanuj", null)).EnsureSuccessStatusCode();
        Assert.Contains("zbanowany", await (await Wyslij()).Content.ReadAsStringAsync());
    }
}
