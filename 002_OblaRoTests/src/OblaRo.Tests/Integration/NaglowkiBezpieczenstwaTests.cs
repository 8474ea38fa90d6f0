using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using OblaRo.Infrastructure.BazaDanych;
using Xunit;

namespace OblaRo.Tests.Integration
{
    // WebApplicationFactory hostuje apke w pamieci (bez serwera sieciowego) — testuje
    // prawdziwy middleware bezpieczenstwa + routing, ale kontekst bazy podmieniamy
    // na in-memory zeby nie zalezec od PostgreSQL podczas prostego testu odpowiedzi.
    public class NaglowkiBezpieczenstwaTests : IClassFixture<WebApplicationFactory<Program>>
    {
        private readonly WebApplicationFactory<Program> _fabryka;

        public NaglowkiBezpieczenstwaTests(WebApplicationFactory<Program> fabryka)
        {
            // xUnit builds a new class instance per test, and WithWebHostBuilder returns a new
            // derived factory, so each test gets its own host with the overrides below.
            _fabryka = fabryka.WithWebHostBuilder(builder =>
            {
                builder.UseEnvironment("Testing");
                builder.ConfigureServices(services =>
                {
                    // AddDbContext registers its options with TryAdd, so the existing options must
                    // be removed first or the in-memory setup is ignored. SingleOrDefault throws
                    // if two are registered.
                    var descriptor = services.SingleOrDefault(s =>
                        s.ServiceType == typeof(DbContextOptions<KontekstBazyDanych>));
                    if (descriptor is not null)
                        services.Remove(descriptor);

                    // The fixed name makes every host built here share one in-memory store within
                    // the test process.
                    services.AddDbContext<KontekstBazyDanych>(opcje =>
                        opcje.UseInMemoryDatabase("NaglowkiBezpieczenstwaTests"));
                });
            });
        }

        [Fact]
        public async Task Odpowiedz_ApiHealth_ZawieraNaglowkiBezpieczenstwa()
        {
            var klient = _fabryka.CreateClient();

            var odpowiedz = await klient.GetAsync("/api/health");

            Assert.True(odpowiedz.Headers.TryGetValues("X-Content-Type-Options", out var nosniff));
            // Assert.Single also fails when the header is emitted twice.
            Assert.Equal("nosniff", Assert.Single(nosniff));

            Assert.True(odpowiedz.Headers.TryGetValues("X-Frame-Options", out var frameOptions));
            Assert.Equal("DENY", Assert.Single(frameOptions));

            Assert.True(odpowiedz.Headers.TryGetValues("Referrer-Policy", out var referrerPolicy));
            Assert.Equal("strict-origin-when-cross-origin", Assert.Single(referrerPolicy));

            // CSP: bez 'unsafe-inline' w script-src i 'none' dla ramek — testujemy
            // ze te wartosci sa jawnie ustawione (nie tylko ze naglowek istnieje).
            // Nie wymagamy dokladnego brzmienia calej wartosci naglowka.
            Assert.True(odpowiedz.Headers.TryGetValues("Content-Security-Policy", out var csp));
            var wartoscCsp = Assert.Single(csp);
            Assert.Contains("default-src 'self'", wartoscCsp);
            Assert.Contains("script-src 'self'", wartoscCsp);
            Assert.Contains("frame-ancestors 'none'", wartoscCsp);
            Assert.DoesNotContain("script-src 'self' 'unsafe-inline'", wartoscCsp);
        }

        [Fact]
        public async Task Odpowiedz_ApiHealth_MaPoprawnyStatusOK()
        {
            var klient = _fabryka.CreateClient();

            var odpowiedz = await klient.GetAsync("/api/health");

            // Throws on any non-2xx status, which fails the test.
            odpowiedz.EnsureSuccessStatusCode();
        }
    }
}
