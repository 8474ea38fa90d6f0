/*
 * Issues viewer LiveKit access without authentication. The requested nick is passed on with the
 * role fixed to Sluchajacy, so the caller cannot pick a role.
 */
using Microsoft.AspNetCore.Mvc;
using OblaRo.Application.Interfejsy;
using OblaRo.Application.Zapytania;
using OblaRo.Domain.Enumy;

namespace OblaRo.Api.Controllers;

[Route("api/livekit")]
public sealed class LiveKitController : KontrolerBazowy
{
    private readonly ISerwisDostepuLiveKit _serwisDostepu;

    public LiveKitController(ISerwisDostepuLiveKit serwisDostepu) => _serwisDostepu = serwisDostepu;

    // Token widza: tylko odbior obrazu i dzwieku.
    [HttpPost("token")]
    public IActionResult TokenWidza(ZadanieTokenuWidzaZapytanie zapytanie)
        => Odpowiedz(_serwisDostepu.WygenerujDostep(new WygenerujTokenLiveKitZapytanie(zapytanie.Nick, RolaUzytkownika.Sluchajacy)));
}
