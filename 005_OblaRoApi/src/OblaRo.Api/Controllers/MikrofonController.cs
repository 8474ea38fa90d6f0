/*
 * Reads the microphone state publicly and lets the host grant the microphone to a participant for
 * the command's number of seconds or take it back, forwarding each call to ISerwisMikrofonu.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using OblaRo.Application.Interfejsy;
using OblaRo.Application.Komendy;

namespace OblaRo.Api.Controllers;

public sealed class MikrofonController : KontrolerBazowy
{
    private readonly ISerwisMikrofonu _serwisMikrofonu;

    public MikrofonController(ISerwisMikrofonu serwisMikrofonu) => _serwisMikrofonu = serwisMikrofonu;

    [HttpGet("api/mikrofon")]
    public async Task<IActionResult> Stan(CancellationToken token)
        => Odpowiedz(await _serwisMikrofonu.PobierzStanAsync(token));

    [Authorize(Roles = "Host")]
    [HttpPost("api/host/mikrofon/{uczestnikId:guid}")]
    public async Task<IActionResult> Przyznaj(Guid uczestnikId, PrzyznajMikrofonKomenda komenda, CancellationToken token)
        => Odpowiedz(await _serwisMikrofonu.PrzyznajAsync(uczestnikId, komenda.CzasSekundy, NickHosta, token));

    [Authorize(Roles = "Host")]
    [HttpDelete("api/host/mikrofon/{uczestnikId:guid}")]
    public async Task<IActionResult> Przerwij(Guid uczestnikId, CancellationToken token)
        => Odpowiedz(await _serwisMikrofonu.PrzerwijAsync(uczestnikId, token));
}
