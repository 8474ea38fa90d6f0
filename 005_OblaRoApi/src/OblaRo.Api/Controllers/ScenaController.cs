/*
 * Stage endpoints: public stage state, host-only layout change, slot assignment or release by slot
 * number, and two open guest routes that check a participant's status and request a stage token.
 * RejestrSlotowSceny gives the valid range as 1 to the layout's slot count.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using OblaRo.Application.Interfejsy;
using OblaRo.Application.Komendy;

namespace OblaRo.Api.Controllers;

public sealed class ScenaController : KontrolerBazowy
{
    private readonly ISerwisSceny _serwisSceny;

    public ScenaController(ISerwisSceny serwisSceny) => _serwisSceny = serwisSceny;

    [HttpGet("api/scena")]
    public async Task<IActionResult> Stan(CancellationToken token)
        => Odpowiedz(await _serwisSceny.PobierzStanScenyAsync(token));

    [Authorize(Roles = "Host")]
    [HttpPut("api/host/scena/uklad")]
    public async Task<IActionResult> ZmienUklad(ZmienUkladScenyKomenda komenda, CancellationToken token)
        => Odpowiedz(await _serwisSceny.ZmienUkladAsync(komenda.Uklad, token));

    [Authorize(Roles = "Host")]
    [HttpPost("api/host/scena/sloty/{numer:int}")]
    public async Task<IActionResult> PrzypiszSlot(int numer, PrzypiszSlotKomenda komenda, CancellationToken token)
        => Odpowiedz(await _serwisSceny.PrzypiszSlotAsync(numer, komenda.UczestnikId, token));

    [Authorize(Roles = "Host")]
    [HttpDelete("api/host/scena/sloty/{numer:int}")]
    public async Task<IActionResult> ZwolnijSlot(int numer, CancellationToken token)
        => Odpowiedz(await _serwisSceny.ZwolnijSlotAsync(numer, token));

    // Sekret sesji z dolaczenia do poczekalni przychodzi w naglowku, nie w adresie.
    [HttpGet("api/scena/uczestnicy/{id:guid}/status")]
    public async Task<IActionResult> StatusUczestnika(Guid id, [FromHeader(Name = "X-Sekret-Sesji")] string? sekret, CancellationToken token)
        => Odpowiedz(await _serwisSceny.PobierzStatusUczestnikaAsync(id, sekret ?? string.Empty, token));

    /// <summary>
    /// Open route; the whole command is forwarded unchanged.
    /// </summary>
    [HttpPost("api/scena/token")]
    public async Task<IActionResult> TokenSceny(TokenScenyKomenda komenda, CancellationToken token)
        => Odpowiedz(await _serwisSceny.WydajTokenScenyAsync(komenda, token));
}
