using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.SignalR.Client;
using OblaRo.Api.Controllers;

namespace OblaRo.Tests.Integration;

public class WydarzeniaApiTests : IClassFixture<FabrykaApi>
{
    private readonly FabrykaApi _fabryka;

    public WydarzeniaApiTests(FabrykaApi fabryka) => _fabryka = fabryka;

    [Fact]
    public async Task Logowanie_ZleHasloOdrzucone_PoprawneOtwieraTrasyHosta()
    {
        // A failed login surfaces as HttpRequestException carrying the server's message.
        var odmowa = await Assert.ThrowsAsync<HttpRequestException>(() => _fabryka.ZalogujHostaAsync("zle-haslo"));
        Assert.Contains("Nieprawidlowy nick lub haslo", odmowa.Message);

        var host = await _fabryka.ZalogujHostaAsync();

        Assert.Equal(HttpStatusCode.OK, (await host.GetAsync("/api/host/diagnostyka")).StatusCode);
    }

    [Fact]
    public async Task Wydarzenie_UtworzStartujStatusLiveZatrzymaj()
    {
        var host = await _fabryka.ZalogujHostaAsync();
        var id = await FabrykaApi.UtworzWydarzenieAsync(host);

        (await host.PostAsync($"/api/host/wydarzenia/{id}/start", null)).EnsureSuccessStatusCode();
        var status = await host.GetFromJsonAsync<JsonElement>("/api/wydarzenie/status");
        Assert.True(status.GetProperty("live").GetBoolean());
        Assert.Equal("Impreza testowa", status.GetProperty("nazwa").GetString());

        (await host.PostAsync($"/api/host/wydarzenia/{id}/stop", null)).EnsureSuccessStatusCode();
        status = await host.GetFromJsonAsync<JsonElement>("/api/wydarzenie/status");
        Assert.False(status.GetProperty("live").GetBoolean());
    }

    [Fact]
    public async Task Hub_ZalogowanyHostDolaczaDoGrupyHosta_DiagnostykaGoLiczy()
    {
        var host = await _fabryka.ZalogujHostaAsync();
        // Logs in a second time only to read the raw token from the body. The hub passes it as the
        // cookie named LogowanieController.NazwaCiasteczka.
        var logowanie = await FabrykaApi.Json(await host.PostAsJsonAsync("/api/auth/logowanie", new { nick = "host", haslo = FabrykaApi.HasloHosta }));
        await using var hub = _fabryka.PolaczHub($"{LogowanieController.NazwaCiasteczka}={logowanie.GetProperty("token").GetString()}");
        await hub.StartAsync();

        await hub.InvokeAsync("DolaczDoGrupyHosta");

        var diagnostyka = await FabrykaApi.Json(await host.GetAsync("/api/host/diagnostyka"));
        // Expects exactly one host connection. Any other hub connection in the shared fixture that
        // joins the host group changes this count.
        Assert.Equal(1, diagnostyka.GetProperty("polaczeniaSignalR").GetProperty("host").GetInt32());
    }
}
