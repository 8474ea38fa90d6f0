/*
 * Host-only endpoint returning SignalR connection counts, split into viewers and host, read from
 * the shared LicznikPolaczenSignalR.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using OblaRo.Api.Monitoring;

namespace OblaRo.Api.Controllers;

[ApiController]
[Route("api/host/diagnostyka")]
[Authorize(Roles = "Host")]
public sealed class HostDiagnosticsController : ControllerBase
{
    private readonly LicznikPolaczenSignalR _licznik;

    public HostDiagnosticsController(LicznikPolaczenSignalR licznik) => _licznik = licznik;

    [HttpGet]
    public IActionResult Pobierz() => Ok(new
    {
        polaczeniaSignalR = new { widzowie = _licznik.LiczbaPolaczenWidzowie, host = _licznik.LiczbaPolaczenHost }
    });
}
