/*
 * Starts the API in-process with the database registration replaced, calls GET /api/health and
 * checks the JSON it returns. ZbudujFabryke removes any registered DbContextOptions for
 * KontekstBazyDanych and adds either a fresh in-memory database or a PostgreSQL connection that
 * the test expects to be unreachable, so each test sets the database state before its first
 * request. The first test expects status OK with database, SignalR and uptime details. The second
 * expects a success status code, DEGRADED, and a fixed set of database fields.
 */
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using OblaRo.Infrastructure.BazaDanych;
using System.Text.Json;

namespace OblaRo.Tests.Integration;

public class HealthControllerTests : IClassFixture<WebApplicationFactory<Program>>
{
    private readonly WebApplicationFactory<Program> _fabryka;

    public HealthControllerTests(WebApplicationFactory<Program> fabryka)
    {
        _fabryka = fabryka;
    }

    /// <summary>
    /// Each call derives a new factory from the shared fixture, so the two tests get separate hosts
    /// and service containers.
    /// </summary>
    private WebApplicationFactory<Program> ZbudujFabryke(bool bazaDostepna)
    {
        return _fabryka.WithWebHostBuilder(builder =>
        {
            builder.UseEnvironment("Testing");

            builder.ConfigureServices(services =>
            {
                // AddDbContext does not replace an options registration that already exists, so
                // without this removal the application's own provider would stay in use;
                // SingleOrDefault throws if more than one such registration is found.
                ServiceDescriptor? opcjeBazy = services.SingleOrDefault(s =>
                    s.ServiceType == typeof(DbContextOptions<KontekstBazyDanych>));
                if (opcjeBazy is not null)
                {
                    services.Remove(opcjeBazy);
                }

                if (bazaDostepna)
                {
                    services.AddDbContext<KontekstBazyDanych>(opcje =>
                        opcje.UseInMemoryDatabase($"HealthControllerTests-{Guid.NewGuid()}"));
                }
                else
                {
                    // Loopback port 1 with two-second connection and command timeouts keeps the
                    // failing connection attempt short; the second test relies on this database
                    // not being reachable.
                    services.AddDbContext<KontekstBazyDanych>(opcje =>
                        opcje.UseNpgsql(
                            "Host=127.0.0.1;Port=1;Database=x;Username=x;Password=x;Timeout=2;Command Timeout=2"));
                }
            });
        });
    }

    [Fact]
    public async Task Health_GdyBazaDostepna_ZwracaStatusOkIDostepnaTrue()
    {
        HttpClient klient = ZbudujFabryke(bazaDostepna: true).CreateClient();

        HttpResponseMessage odpowiedz = await klient.GetAsync("/api/health");
        // EnsureSuccessStatusCode throws on any non-2xx status, which fails the test before the
        // body is read.
        odpowiedz.EnsureSuccessStatusCode();

        string cialo = await odpowiedz.Content.ReadAsStringAsync();
        using JsonDocument dokument = JsonDocument.Parse(cialo);
        JsonElement glowny = dokument.RootElement;

        Assert.Equal("OK", glowny.GetProperty("status").GetString());
        Assert.False(string.IsNullOrWhiteSpace(glowny.GetProperty("wersja").GetString()));
        Assert.True(glowny.TryGetProperty("czasUtc", out _));

        JsonElement baza = glowny.GetProperty("baza");
        Assert.True(baza.GetProperty("dostepna").GetBoolean());
        Assert.Equal("OK", baza.GetProperty("status").GetString());

        JsonElement signalR = glowny.GetProperty("signalR");
        // Only a non-negative value is checked, since the count depends on whatever connections
        // the host holds at that moment.
        Assert.True(signalR.GetProperty("polaczeniaOtwarte").GetInt32() >= 0);

        JsonElement uptime = glowny.GetProperty("uptime");
        Assert.True(uptime.GetProperty("sekundy").GetDouble() >= 0);
    }

    [Fact]
    public async Task Health_GdyBazaNiedostepna_NieWywalaEndpointuIZwracaCzytelnyStatus()
    {
        HttpClient klient = ZbudujFabryke(bazaDostepna: false).CreateClient();

        HttpResponseMessage odpowiedz = await klient.GetAsync("/api/health");
        // An unreachable database must not turn into an error status: the endpoint is still
        // expected to answer with a 2xx code.
        odpowiedz.EnsureSuccessStatusCode();

        string cialo = await odpowiedz.Content.ReadAsStringAsync();
        using JsonDocument dokument = JsonDocument.Parse(cialo);
        JsonElement glowny = dokument.RootElement;

        Assert.Equal("DEGRADED", glowny.GetProperty("status").GetString());

        JsonElement baza = glowny.GetProperty("baza");
        Assert.False(baza.GetProperty("dostepna").GetBoolean());
        Assert.Equal("niedostepna", baza.GetProperty("status").GetString());
        /* Bez informacji o szczegółach awarii (właściwości odpowiedzi nie wyciekają stanu wyjątku). */
        var polaBazy = new List<string>();
        foreach (JsonProperty pole in baza.EnumerateObject())
        {
            polaBazy.Add(pole.Name);
        }
        // Assert.Equal on sequences also compares order, so the fields must appear in exactly this
        // order and adding any extra field fails the test.
        Assert.Equal(new[] { "dostepna", "status", "czasOdpowiedziMs" }, polaBazy);
    }
}
