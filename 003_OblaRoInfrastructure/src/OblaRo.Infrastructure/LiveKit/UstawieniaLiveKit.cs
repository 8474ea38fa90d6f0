namespace OblaRo.Infrastructure.LiveKit;

/// <summary>
/// Konfiguracja polaczenia z serwerem LiveKit (sekcja <c>LiveKit</c> konfiguracji). <see cref="ApiKey"/>/ <see cref="ApiSecret"/>
/// musza odpowiadac wartosciom z konfiguracji serwera LiveKit.
/// </summary>
public class UstawieniaLiveKit
{
    /// <summary>
    /// Adres websocket-owy serwera LiveKit. Pusty oznacza, ze serwer nie jest jeszcze skonfigurowany -- token nadal
    /// da sie wygenerowac (podpisanie nie wymaga laczenia z serwerem), jednak wymuszanie uprawnien w pokoju jest pomijane.
    /// </summary>
    public string Url { get; set; } = string.Empty;

    /// <summary>
    /// Sent as the JWT iss claim in both the participant token and the admin token.
    /// </summary>
    public string ApiKey { get; set; } = string.Empty;

    /// <summary>
    /// HMAC-SHA256 signing key. The token service refuses to start if this is under 32 UTF-8 bytes.
    /// </summary>
    public string ApiSecret { get; set; } = string.Empty;

    /// <summary>
    /// Nazwa stalego pokoju glownego.
    /// </summary>
    public string NazwaPokojuGlowna { get; set; } = "impreza-glowna";

    /// <summary>
    /// Nazwa stalego pokoju poczekalni.
    /// </summary>
    public string NazwaPokojuPoczekalnia { get; set; } = "impreza-poczekalnia";

    /// <summary>
    /// Czas zycia tokenu w sekundach -- domyslnie 6 godzin.
    /// </summary>
    public int CzasZyciaSekundy { get; set; } = 6 * 60 * 60;
}
