/*
 * Issues LiveKit access for a user. The query is validated first, then the request is refused if
 * no server URL is configured. Only then is a token requested for the single main room, and it is
 * returned together with the server URL. The URL and room name are fixed when the service is
 * constructed.
 */
using Microsoft.Extensions.Logging;
using OblaRo.Application.DTO;
using OblaRo.Application.Interfejsy;
using OblaRo.Application.Walidacja;
using OblaRo.Application.Zapytania;
using OblaRo.Domain.Enumy;

namespace OblaRo.Application.Serwisy;

public sealed class SerwisDostepuLiveKit : ISerwisDostepuLiveKit
{
    private readonly ISerwisTokenowLiveKit _serwisTokenowLiveKit;
    /// <summary>
    /// Given as a plain string at construction; an empty or whitespace value makes every request
    /// fail.
    /// </summary>
    private readonly string _urlLiveKit;
    private readonly string _nazwaPokojuGlowna;
    private readonly ILogger<SerwisDostepuLiveKit> _logger;

    public SerwisDostepuLiveKit(
        ISerwisTokenowLiveKit serwisTokenowLiveKit,
        string urlLiveKit,
        string nazwaPokojuGlowna,
        ILogger<SerwisDostepuLiveKit> logger)
    {
        _serwisTokenowLiveKit = serwisTokenowLiveKit;
        _urlLiveKit = urlLiveKit;
        _nazwaPokojuGlowna = nazwaPokojuGlowna;
        _logger = logger;
    }

    public WynikOperacji<OdpowiedzTokenuLiveKitDto> WygenerujDostep(WygenerujTokenLiveKitZapytanie zapytanie)
    {
        var bladWalidacji = WalidatorWygenerujTokenLiveKitZapytanie.Waliduj(zapytanie);
        if (bladWalidacji is not null)
        {
            return WynikOperacji<OdpowiedzTokenuLiveKitDto>.Niepowodzenie(bladWalidacji);
        }

        // This runs after validation, so bad input gets the validation message even when the
        // server is unconfigured.
        if (string.IsNullOrWhiteSpace(_urlLiveKit))
        {
            _logger.LogWarning(
                "Zadanie tokenu LiveKit odrzucone -- adres serwera LiveKit nie jest skonfigurowany.");
            return WynikOperacji<OdpowiedzTokenuLiveKitDto>.Niepowodzenie(
                "Usluga LiveKit nie jest jeszcze skonfigurowana na serwerze.");
        }

        // The nick is passed in both of the first two positions, and the room is always the
        // configured main room.
        var token = _serwisTokenowLiveKit.WygenerujToken(
            zapytanie.Nick,
            zapytanie.Nick,
            zapytanie.Rola,
            _nazwaPokojuGlowna);

        // The URL is returned alongside the token so the client knows where to connect.
        return WynikOperacji<OdpowiedzTokenuLiveKitDto>.Ok(new OdpowiedzTokenuLiveKitDto(token, _urlLiveKit));
    }
}
