/*
 * Waiting-room endpoints. Anyone can join, and the host can list waiting participants, reject or
 * ban one, and fetch a preview token. Every call goes through ISerwisPoczekalni; only the preview
 * token is produced synchronously, keyed by the host's nick from the Name claim.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using OblaRo.Application.Interfejsy;
using OblaRo.Application.Komendy;

namespace OblaRo.Api.Controllers;

public sealed class PoczekalniaController : KontrolerBazowy
{
    private readonly ISerwisPoczekalni _serwisPoczekalni;

    public PoczekalniaController(ISerwisPoczekalni serwisPoczekalni) => _serwisPoczekalni = serwisPoczekalni;

    [HttpPost("api/poczekalnia/dolacz")]
    public async Task<IActionResult> Dolacz(DolaczKomenda komenda, CancellationToken token)
        => Odpowiedz(await _serwisPoczekalni.DolaczAsync(komenda, token));

    /// <summary>
    /// Requires the Host role, like every route below it.
    /// </summary>
    [Authorize(Roles = "Host")]
    [HttpGet("api/host/poczekalnia")]
    public async Task<IActionResult> Oczekujacy(CancellationToken token)
        => Odpowiedz(await _serwisPoczekalni.PobierzOczekujacychAsync(token));

    [Authorize(Roles = "Host")]
    [HttpPost("api/host/poczekalnia/{id:guid}/odrzuc")]
    public async Task<IActionResult> Odrzuc(Guid id, CancellationToken token)
        => Odpowiedz(await _serwisPoczekalni.OdrzucAsync(id, token));

    [Authorize(Roles = "Host")]
    [HttpPost("api/host/poczekalnia/{id:guid}/zbanuj")]
    public async Task<IActionResult> Zbanuj(Guid id, CancellationToken token)
        => Odpowiedz(await _serwisPoczekalni.ZbanujAsync(id, token));

    [Authorize(Roles = "Host")]
    [HttpGet("api/host/poczekalnia/token-podgladu")]
    public IActionResult TokenPodgladu() => Odpowiedz(_serwisPoczekalni.WygenerujTokenPodgladuHosta(NickHosta));
}
