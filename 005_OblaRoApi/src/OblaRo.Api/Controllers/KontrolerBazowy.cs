using Microsoft.AspNetCore.Mvc;
using OblaRo.Application.DTO;

namespace OblaRo.Api.Controllers;

/// <summary>Zamienia <see cref="WynikOperacji"/> na odpowiedz HTTP: sukces 200, niepowodzenie 400 z polem "blad".</summary>
[ApiController]
public abstract class KontrolerBazowy : ControllerBase
{
    protected IActionResult Odpowiedz<T>(WynikOperacji<T> wynik)
        => wynik.Sukces ? Ok(wynik.Dane) : BadRequest(new { blad = wynik.Blad });

    protected IActionResult Odpowiedz(WynikOperacji wynik)
        => wynik.Sukces ? Ok() : BadRequest(new { blad = wynik.Blad });

    // Nick zalogowanego hosta (claim Name z tokenu JWT).
    protected string NickHosta => User.Identity?.Name ?? string.Empty;
}
