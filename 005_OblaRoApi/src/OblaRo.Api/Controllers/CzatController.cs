/*
 * Exposes chat over HTTP. Anyone can join, send messages and read history. Routes under api/host
 * require the Host role and let the host read history with sender ids, delete messages, and mute,
 * unmute or ban participants. Each action only forwards to ISerwisCzatu and hands its
 * WynikOperacji to Odpowiedz, which turns success into 200 and failure into 400 with the error
 * text.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using OblaRo.Application.Interfejsy;
using OblaRo.Application.Komendy;

namespace OblaRo.Api.Controllers;

public sealed class CzatController : KontrolerBazowy
{
    private readonly ISerwisCzatu _serwisCzatu;

    public CzatController(ISerwisCzatu serwisCzatu) => _serwisCzatu = serwisCzatu;

    /// <summary>
    /// This action and the next two carry no Authorize attribute.
    /// </summary>
    [HttpPost("api/czat/dolacz")]
    public async Task<IActionResult> Dolacz(DolaczDoCzatuKomenda komenda, CancellationToken token)
        => Odpowiedz(await _serwisCzatu.DolaczAsync(komenda, token));

    [HttpPost("api/czat/wiadomosci")]
    public async Task<IActionResult> Wyslij(WyslijWiadomoscKomenda komenda, CancellationToken token)
        => Odpowiedz(await _serwisCzatu.WyslijWiadomoscAsync(komenda, token));

    [HttpGet("api/czat/wiadomosci")]
    public async Task<IActionResult> Historia(CancellationToken token) => Odpowiedz(await _serwisCzatu.PobierzHistorieAsync(token));

    // Host widzi tez identyfikator nadawcy, zeby moc go wyciszyc lub zbanowac.
    [Authorize(Roles = "Host")]
    [HttpGet("api/host/czat/wiadomosci")]
    public async Task<IActionResult> HistoriaDlaHosta(CancellationToken token) => Odpowiedz(await _serwisCzatu.PobierzHistorieDlaHostaAsync(token));

    /// <summary>
    /// Here id names a message, while in the routes below it names a chat participant, as the route
    /// paths show.
    /// </summary>
    [Authorize(Roles = "Host")]
    [HttpDelete("api/host/czat/wiadomosci/{id:guid}")]
    public async Task<IActionResult> UsunWiadomosc(Guid id, CancellationToken token) => Odpowiedz(await _serwisCzatu.UsunWiadomoscAsync(id, token));

    [Authorize(Roles = "Host")]
    [HttpPost("api/host/czat/uczestnicy/{id:guid}/wycisz")]
    public async Task<IActionResult> Wycisz(Guid id, CancellationToken token) => Odpowiedz(await _serwisCzatu.WyciszAsync(id, token));

    [Authorize(Roles = "Host")]
    [HttpPost("api/host/czat/uczestnicy/{id:guid}/odcisz")]
    public async Task<IActionResult> Odcisz(Guid id, CancellationToken token) => Odpowiedz(await _serwisCzatu.OdciszAsync(id, token));

    /// <summary>
    /// A ban cannot be undone through this controller, and UczestnikCzatu has no method that clears
    /// it.
    /// </summary>
    [Authorize(Roles = "Host")]
    [HttpPost("api/host/czat/uczestnicy/{id:guid}/zbanuj")]
    public async Task<IActionResult> Zbanuj(Guid id, CancellationToken token) => Odpowiedz(await _serwisCzatu.ZbanujAsync(id, token));
}
