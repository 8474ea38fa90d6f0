/*
 * Logs in through ISerwisLogowania. On success it stores the returned JWT in an HttpOnly,
 * SameSite=Strict cookie that expires with the token, and it returns the same result as the
 * response body.
 */
using Microsoft.AspNetCore.Mvc;
using OblaRo.Application.Interfejsy;
using OblaRo.Application.Komendy;

namespace OblaRo.Api.Controllers;

[Route("api/auth")]
public sealed class LogowanieController : KontrolerBazowy
{
    // Ciasteczko HttpOnly z tokenem JWT; czyta je JwtBearer w Program.cs.
    public const string NazwaCiasteczka = "oblaro_auth";

    private readonly ISerwisLogowania _serwisLogowania;

    public LogowanieController(ISerwisLogowania serwisLogowania) => _serwisLogowania = serwisLogowania;

    [HttpPost("logowanie")]
    public async Task<IActionResult> Zaloguj(ZalogujKomenda komenda, CancellationToken token)
    {
        var wynik = await _serwisLogowania.ZalogujAsync(komenda, token);
        if (wynik.Sukces)
        {
            // The ! relies on a successful result always carrying Dane.
            Response.Cookies.Append(NazwaCiasteczka, wynik.Dane!.Token, new CookieOptions
            {
                HttpOnly = true,
                Secure = Request.IsHttps,
                SameSite = SameSiteMode.Strict,
                Expires = wynik.Dane.WygasaUtc
            });
        }

        return Odpowiedz(wynik);
    }
}
