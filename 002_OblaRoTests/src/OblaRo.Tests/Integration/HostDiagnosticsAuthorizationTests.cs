/*
 * Runs the API in-process with an in-memory database and checks that GET /api/host/diagnostyka
 * answers 401 Unauthorized to a client that sends no authentication cookie.
 */
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using OblaRo.Infrastructure.BazaDanych;

namespace OblaRo.Tests.Integration;

public class HostDiagnosticsAuthorizationTests : IClassFixture<WebApplicationFactory<Program>>
{
    private readonly WebApplicationFactory<Program> _fabryka;

    public HostDiagnosticsAuthorizationTests(WebApplicationFactory<Program> fabryka)
    {
        // The customised factory is built once in the constructor and used by the tests in this
        // class. Because the database name is fixed, every host built from it shares one in-memory
        // store.
        _fabryka = fabryka.WithWebHostBuilder(builder =>
        {
            builder.UseEnvironment("Testing");

            builder.ConfigureServices(services =>
            {
                ServiceDescriptor? opcjeBazy = services.SingleOrDefault(s =>
                    s.ServiceType == typeof(DbContextOptions<KontekstBazyDanych>));
                if (opcjeBazy is not null)
                {
                    services.Remove(opcjeBazy);
                }

                services.AddDbContext<KontekstBazyDanych>(opcje =>
                    opcje.UseInMemoryDatabase("HostDiagnosticsAuthorizationTests"));
            });
        });
    }

    [Fact]
    public async Task Diagnostyka_BezCiasteczkaAuth_Zwraca401()
    {
        HttpClient klient = _fabryka.CreateClient();

        HttpResponseMessage odpowiedz = await klient.GetAsync("/api/host/diagnostyka");

        Assert.Equal(System.Net.HttpStatusCode.Unauthorized, odpowiedz.StatusCode);
    }
}
