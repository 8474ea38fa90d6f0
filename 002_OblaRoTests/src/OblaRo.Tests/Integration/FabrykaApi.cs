using System.Collections.Concurrent;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using OblaRo.Application.Interfejsy;
using OblaRo.Infrastructure.BazaDanych;
using OblaRo.Infrastructure.LiveKit;

namespace OblaRo.Tests.Integration;

// Program z wlasnym okablowaniem; podmienione sa tylko baza (in-memory) i serwer LiveKit (PrzechwytLiveKit), konto hosta zasiewa SeedDanych.
public sealed class FabrykaApi : WebApplicationFactory<Program>
{
    public const string HasloHosta = "HasloHosta1!";
    /// <summary>
    /// A fresh database name per factory instance separates test classes. Tests in one class that
    /// share this fixture also share its data.
    /// </summary>
    private readonly string _baza = $"Api-{Guid.NewGuid()}";

    // Ciala zadan UpdateParticipant, ktore program wyslal do LiveKit.
    public ConcurrentQueue<JsonElement> ZadaniaLiveKit { get; } = new();

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseEnvironment("Testing");
        builder.ConfigureAppConfiguration((_, konfiguracja) => konfiguracja.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["Jwt:Sekret"] = new string('j', 32),
            ["LiveKit:Url"] = "ws://localhost:1",
            ["LiveKit:ApiKey"] = "klucz",
            ["LiveKit:ApiSecret"] = new string('l', 32),
            ["KontoHostaDev:Nick"] = "host",
            ["KontoHostaDev:Haslo"] = HasloHosta
        }));
        builder.ConfigureServices(uslugi =>
        {
            // Single throws if the context options are missing or registered twice, so a changed
            // registration fails loudly.
            uslugi.Remove(uslugi.Single(s => s.ServiceType == typeof(DbContextOptions<KontekstBazyDanych>)));
            uslugi.AddDbContext<KontekstBazyDanych>(opcje => opcje.UseInMemoryDatabase(_baza));
            // Re-registering the typed client swaps only its primary handler. Requests are
            // recorded and always answered with 200.
            uslugi.AddHttpClient<ISerwisAdministracjiLiveKit, SerwisAdministracjiLiveKit>()
                .ConfigurePrimaryHttpMessageHandler(() => new PrzechwytLiveKit(ZadaniaLiveKit));
        });
    }

    public async Task<HttpClient> ZalogujHostaAsync(string haslo = HasloHosta)
    {
        // The scope is disposed before the HTTP call, so the seeding context is not shared with
        // request handling.
        using (var zakres = Services.CreateScope())
        {
            var sp = zakres.ServiceProvider;
            await SeedDanych.SeedujKontoHostaDevAsync(sp.GetRequiredService<KontekstBazyDanych>(),
                sp.GetRequiredService<IUslugaHaszowaniaHasel>(), sp.GetRequiredService<IConfiguration>(), NullLogger.Instance);
        }

        var klient = CreateClient();
        var odpowiedz = await klient.PostAsJsonAsync("/api/auth/logowanie", new { nick = "host", haslo });
        // The response body is thrown so a failed login shows the server's reason.
        return odpowiedz.IsSuccessStatusCode ? klient : throw new HttpRequestException(await odpowiedz.Content.ReadAsStringAsync());
    }

    public async Task<HttpClient> HostZWydarzeniemAsync()
    {
        var host = await ZalogujHostaAsync();
        await UtworzWydarzenieAsync(host);
        return host;
    }

    public HubConnection PolaczHub(string? ciastko = null) => new HubConnectionBuilder()
        .WithUrl("http://localhost/hub/impreza", opcje =>
        {
            opcje.HttpMessageHandlerFactory = _ => Server.CreateHandler();
            // The handler from the in-process test server carries plain HTTP only, so long polling
            // is forced.
            opcje.Transports = HttpTransportType.LongPolling;
            // The cookie is set by hand because the hub connection does not share a cookie
            // container with any HttpClient.
            if (ciastko is not null) opcje.Headers["Cookie"] = ciastko;
        })
        .Build();

    public static async Task<JsonElement> Json(HttpResponseMessage odpowiedz)
    {
        Assert.Equal(HttpStatusCode.OK, odpowiedz.StatusCode);
        return await odpowiedz.Content.ReadFromJsonAsync<JsonElement>();
    }

    public static async Task<string> UtworzWydarzenieAsync(HttpClient host)
    {
        var wydarzenie = await Json(await host.PostAsJsonAsync("/api/host/wydarzenia", new { nazwa = "Impreza testowa" }));
        return wydarzenie.GetProperty("id").GetString()!;
    }

    private sealed class PrzechwytLiveKit(ConcurrentQueue<JsonElement> zadania) : HttpMessageHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage zadanie, CancellationToken token)
        {
            // This assumes every intercepted request has a JSON body.
            zadania.Enqueue(await zadanie.Content!.ReadFromJsonAsync<JsonElement>(token));
            return new HttpResponseMessage(HttpStatusCode.OK);
        }
    }
}
