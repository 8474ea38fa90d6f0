/*
 * Public health check. It times a database connection probe, then reports OK or DEGRADED together
 * with the probe time, assembly version, open SignalR connections and process uptime. A failing
 * probe is logged and counted as unavailable, so the endpoint still answers 200.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Mvc;
using OblaRo.Api.Monitoring;
using OblaRo.Infrastructure.BazaDanych;

namespace OblaRo.Api.Controllers;

[ApiController]
[Route("api/health")]
public sealed class HealthController : ControllerBase
{
    private readonly KontekstBazyDanych _kontekst;
    private readonly LicznikPolaczenSignalR _licznik;
    private readonly ILogger<HealthController> _logger;

    public HealthController(KontekstBazyDanych kontekst, LicznikPolaczenSignalR licznik, ILogger<HealthController> logger)
    {
        _kontekst = kontekst;
        _licznik = licznik;
        _logger = logger;
    }

    [HttpGet]
    public async Task<IActionResult> Pobierz(CancellationToken token)
    {
        var stoper = Stopwatch.StartNew();
        bool dostepna;
        try
        {
            // A cancelled token also throws into the catch below and is reported as an unavailable
            // database.
            dostepna = await _kontekst.Database.CanConnectAsync(token);
        }
        catch (Exception wyjatek)
        {
            _logger.LogWarning(wyjatek, "Sprawdzenie polaczenia z baza danych nie powiodlo sie.");
            dostepna = false;
        }
        stoper.Stop();
        using Process proces = Process.GetCurrentProcess();

        return Ok(new
        {
            status = dostepna ? "OK" : "DEGRADED",
            wersja = typeof(HealthController).Assembly.GetName().Version?.ToString() ?? "nieznana",
            czasUtc = DateTime.UtcNow,
            baza = new { dostepna, status = dostepna ? "OK" : "niedostepna", czasOdpowiedziMs = stoper.ElapsedMilliseconds },
            signalR = new { polaczeniaOtwarte = _licznik.LiczbaPolaczenOgolem },
            uptime = new { sekundy = (DateTime.Now - proces.StartTime).TotalSeconds }
        });
    }
}
