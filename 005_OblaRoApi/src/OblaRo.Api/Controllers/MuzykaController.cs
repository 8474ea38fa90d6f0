/*
 * Music endpoints. State and playlist are public, while the song catalogue, adding songs, playlist
 * edits, playback control and volume require the Host role. Each action forwards one value or
 * command to ISerwisMuzyki and maps the result with Odpowiedz, so a failure becomes a 400 with the
 * error text.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using OblaRo.Application.Interfejsy;
using OblaRo.Application.Komendy;

namespace OblaRo.Api.Controllers;

public sealed class MuzykaController : KontrolerBazowy
{
    private readonly ISerwisMuzyki _serwisMuzyki;

    public MuzykaController(ISerwisMuzyki serwisMuzyki) => _serwisMuzyki = serwisMuzyki;

    /// <summary>
    /// Neither this action nor Playlista carries an Authorize attribute.
    /// </summary>
    [HttpGet("api/muzyka/stan")]
    public async Task<IActionResult> Stan(CancellationToken token) => Odpowiedz(await _serwisMuzyki.PobierzStanAsync(token));

    [HttpGet("api/muzyka/playlista")]
    public async Task<IActionResult> Playlista(CancellationToken token) => Odpowiedz(await _serwisMuzyki.PobierzPlaylisteAsync(token));

    [Authorize(Roles = "Host")]
    [HttpGet("api/host/muzyka/utwory")]
    public async Task<IActionResult> Utwory(CancellationToken token) => Odpowiedz(await _serwisMuzyki.PobierzUtworyAsync(token));

    [Authorize(Roles = "Host")]
    [HttpPost("api/host/muzyka/utwory")]
    public async Task<IActionResult> DodajUtwor(DodajUtworKomenda komenda, CancellationToken token)
        => Odpowiedz(await _serwisMuzyki.DodajUtworAsync(komenda, token));

    /// <summary>
    /// Only UtworId is read from the command and forwarded.
    /// </summary>
    [Authorize(Roles = "Host")]
    [HttpPost("api/host/muzyka/playlista")]
    public async Task<IActionResult> DodajDoPlaylisty(DodajDoPlaylistyKomenda komenda, CancellationToken token)
        => Odpowiedz(await _serwisMuzyki.DodajDoPlaylistyAsync(komenda.UtworId, token));

    /// <summary>
    /// Takes the id of the playlist position, not the song id, so the same song can be removed from
    /// one specific position.
    /// </summary>
    [Authorize(Roles = "Host")]
    [HttpDelete("api/host/muzyka/playlista/{pozycjaId:guid}")]
    public async Task<IActionResult> UsunZPlaylisty(Guid pozycjaId, CancellationToken token)
        => Odpowiedz(await _serwisMuzyki.UsunZPlaylistyAsync(pozycjaId, token));

    /// <summary>
    /// Starts a song by id; the request carries no start position.
    /// </summary>
    [Authorize(Roles = "Host")]
    [HttpPost("api/host/muzyka/odtworz")]
    public async Task<IActionResult> Odtworz(OdtworzKomenda komenda, CancellationToken token)
        => Odpowiedz(await _serwisMuzyki.OdtworzAsync(komenda.UtworId, token));

    [Authorize(Roles = "Host")]
    [HttpPost("api/host/muzyka/wstrzymaj")]
    public async Task<IActionResult> Wstrzymaj(CancellationToken token) => Odpowiedz(await _serwisMuzyki.WstrzymajAsync(token));

    /// <summary>
    /// Next and previous take no body; only the cancellation token is forwarded.
    /// </summary>
    [Authorize(Roles = "Host")]
    [HttpPost("api/host/muzyka/nastepny")]
    public async Task<IActionResult> Nastepny(CancellationToken token) => Odpowiedz(await _serwisMuzyki.NastepnyAsync(token));

    [Authorize(Roles = "Host")]
    [HttpPost("api/host/muzyka/poprzedni")]
    public async Task<IActionResult> Poprzedni(CancellationToken token) => Odpowiedz(await _serwisMuzyki.PoprzedniAsync(token));

    /// <summary>
    /// Only Wartosc is forwarded. Wydarzenie.UstawGlosnosc rejects values outside 0 to 1.
    /// </summary>
    [Authorize(Roles = "Host")]
    [HttpPut("api/host/muzyka/glosnosc")]
    public async Task<IActionResult> UstawGlosnosc(UstawGlosnoscKomenda komenda, CancellationToken token)
        => Odpowiedz(await _serwisMuzyki.UstawGlosnoscAsync(komenda.Wartosc, token));
}
