/*
 * Event endpoints: a public read of the current status, plus host-only create, start and stop,
 * where start and stop are addressed by event id. Reads go to ISerwisWydarzen and changes go to
 * ISerwisZarzadzaniaWydarzeniem.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using OblaRo.Application.Interfejsy;
using OblaRo.Application.Komendy;

namespace OblaRo.Api.Controllers;

public sealed class WydarzeniaController : KontrolerBazowy
{
    private readonly ISerwisWydarzen _serwisWydarzen;
    private readonly ISerwisZarzadzaniaWydarzeniem _serwisZarzadzania;

    public WydarzeniaController(ISerwisWydarzen serwisWydarzen, ISerwisZarzadzaniaWydarzeniem serwisZarzadzania)
    {
        _serwisWydarzen = serwisWydarzen;
        _serwisZarzadzania = serwisZarzadzania;
    }

    [HttpGet("api/wydarzenie/status")]
    public async Task<IActionResult> Status(CancellationToken token) => Ok(await _serwisWydarzen.PobierzBiezacyStatusAsync(token));

    [Authorize(Roles = "Host")]
    [HttpPost("api/host/wydarzenia")]
    public async Task<IActionResult> Utworz(UtworzWydarzenieKomenda komenda, CancellationToken token)
        => Odpowiedz(await _serwisZarzadzania.UtworzAsync(komenda, token));

    [Authorize(Roles = "Host")]
    [HttpPost("api/host/wydarzenia/{id:guid}/start")]
    public async Task<IActionResult> Startuj(Guid id, CancellationToken token)
        => Odpowiedz(await _serwisZarzadzania.StartujAsync(id, token));

    [Authorize(Roles = "Host")]
    [HttpPost("api/host/wydarzenia/{id:guid}/stop")]
    public async Task<IActionResult> Zatrzymaj(Guid id, CancellationToken token)
        => Odpowiedz(await _serwisZarzadzania.ZatrzymajAsync(id, token));
}
