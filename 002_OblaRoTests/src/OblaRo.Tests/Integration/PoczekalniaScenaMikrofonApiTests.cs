using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using static OblaRo.Tests.Integration.FabrykaApi;
using Microsoft.AspNetCore.SignalR.Client;

namespace OblaRo.Tests.Integration;

public class PoczekalniaScenaMikrofonApiTests : IClassFixture<FabrykaApi>
{
    private readonly FabrykaApi _fabryka;

    public PoczekalniaScenaMikrofonApiTests(FabrykaApi fabryka) => _fabryka = fabryka;

    /// <summary>
    /// Joins through a fresh client with no host credentials, as an anonymous guest would. It
    /// returns the participant id and the clear session secret from the join response.
    /// </summary>
    private async Task<(string Id, string Sekret)> DolaczAsync(string nick)
    {
        var gosc = await Json(await _fabryka.CreateClient().PostAsJsonAsync("/api/poczekalnia/dolacz", new { nick }));
        return (gosc.GetProperty("uczestnikId").GetString()!, gosc.GetProperty("sekretSesji").GetString()!);
    }

    [Fact]
    public async Task Poczekalnia_GoscDolacza_HostWidziGoOczekujacego()
    {
        var host = await _fabryka.HostZWydarzeniemAsync();
        var (id, _) = await DolaczAsync("Ala");

        var gosc = Assert.Single((await Json(await host.GetAsync("/api/host/poczekalnia"))).EnumerateArray());
        Assert.Equal(id, gosc.GetProperty("id").GetString());
        Assert.Equal("Oczekuje", gosc.GetProperty("status").GetString());
    }

    [Fact]
    public async Task Poczekalnia_HostOdrzucaIBanuje_GosciZnikajaZListy()
    {
        var host = await _fabryka.HostZWydarzeniemAsync();
        var (ala, _) = await DolaczAsync("Ala");
        var (bartek, _) = await DolaczAsync("Bartek");

        (await host.PostAsync($"/api/host/poczekalnia/{ala}/odrzuc", null)).EnsureSuccessStatusCode();
        (await host.PostAsync($"/api/host/poczekalnia/{bartek}/zbanuj", null)).EnsureSuccessStatusCode();

        // A rejected guest and a banned guest both drop out of the host's waiting list, so the
        // list ends up empty.
        Assert.Empty((await Json(await host.GetAsync("/api/host/poczekalnia"))).EnumerateArray());
    }

    [Fact]
    public async Task Scena_PoPrzypisaniuSlotu_StatusNaScenieITokenSceny_ZlySekretOdrzucony()
    {
        var host = await _fabryka.HostZWydarzeniemAsync();
        var (id, sekret) = await DolaczAsync("Ala");
        await Json(await host.PostAsJsonAsync("/api/host/scena/sloty/1", new { uczestnikId = id }));

        var gosc = _fabryka.CreateClient();
        // The status endpoint takes the clear secret in the X-Sekret-Sesji header. The token
        // endpoint below takes it in the request body instead.
        gosc.DefaultRequestHeaders.Add("X-Sekret-Sesji", sekret);
        var status = await Json(await gosc.GetAsync($"/api/scena/uczestnicy/{id}/status"));
        Assert.Equal("NaScenie", status.GetProperty("status").GetString());
        var token = await Json(await gosc.PostAsJsonAsync("/api/scena/token", new { uczestnikId = id, sekret }));
        Assert.False(string.IsNullOrEmpty(token.GetProperty("token").GetString()));

        // A wrong secret is answered with 400 BadRequest, not 401.
        var odmowa = await gosc.PostAsJsonAsync("/api/scena/token", new { uczestnikId = id, sekret = "zly-sekret" });
        Assert.Equal(HttpStatusCode.BadRequest, odmowa.StatusCode);

        await Json(await host.DeleteAsync("/api/host/scena/sloty/1"));
        // Last() reads the most recent recorded LiveKit request. This only works if freeing the
        // slot was the last call that reached LiveKit; that request must revoke publishing.
        Assert.False(_fabryka.ZadaniaLiveKit.Last().GetProperty("permission").GetProperty("canPublish").GetBoolean());
    }

    [Fact]
    public async Task Mikrofon_PrzyznanyWidacWStanie_PoCzasieHubDostajeMikrofonOdebrany()
    {
        var host = await _fabryka.HostZWydarzeniemAsync();
        var (id, _) = await DolaczAsync("Ala");
        await Json(await host.PostAsJsonAsync("/api/host/scena/sloty/2", new { uczestnikId = id }));
        // Takes the first MikrofonOdebrany payload; TrySetResult ignores any later ones. The
        // handler is registered and the hub started before the grant so the event cannot be
        // missed.
        var odebrany = new TaskCompletionSource<JsonElement>();
        await using var hub = _fabryka.PolaczHub();
        hub.On<JsonElement>("MikrofonOdebrany", stan => odebrany.TrySetResult(stan));
        await hub.StartAsync();

        // A 1-second grant expires well inside the 10-second wait below.
        await Json(await host.PostAsJsonAsync($"/api/host/mikrofon/{id}", new { czasSekundy = 1 }));
        var stan = await Json(await host.GetAsync("/api/mikrofon"));
        Assert.Equal(2, stan.GetProperty("numerSlotu").GetInt32());

        var zdarzenie = await odebrany.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal("Ala", zdarzenie.GetProperty("nick").GetString());
        // Once the event has arrived, the state no longer names a holder.
        Assert.Equal(JsonValueKind.Null, (await Json(await host.GetAsync("/api/mikrofon"))).GetProperty("nick").ValueKind);
    }

    [Fact]
    public async Task LiveKit_WidzDostajeToken_PustyNickOdrzucony()
    {
        var klient = _fabryka.CreateClient();

        var dostep = await Json(await klient.PostAsJsonAsync("/api/livekit/token", new { nick = "Widz" }));
        Assert.False(string.IsNullOrEmpty(dostep.GetProperty("token").GetString()));

        var odmowa = await klient.PostAsJsonAsync("/api/livekit/token", new { nick = "" });
        Assert.Contains("Nick jest wymagany", await odmowa.Content.ReadAsStringAsync());
    }
}
