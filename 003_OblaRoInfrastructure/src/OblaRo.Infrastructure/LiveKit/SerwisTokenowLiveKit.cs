/*
 * Issues LiveKit access tokens for a participant joining a named room. The settings are checked
 * once, in the constructor, so a missing or too-short secret stops startup instead of failing on
 * the first request. Each call validates its arguments, maps the role to publish rights, builds
 * the video grant and the standard claims, and signs the result with the API secret using HS256.
 * Tokens carry a fresh jti and expire after the configured lifetime.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Text;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using OblaRo.Application.Interfejsy;
using OblaRo.Domain.Enumy;

namespace OblaRo.Infrastructure.LiveKit;

/// <summary>
/// Implementacja <see cref="ISerwisTokenowLiveKit"/> generujaca token JWT (HS256) wedlug schematu LiveKit: claim
/// <c>video</c> (uprawnienia pokoju), <c>iss</c> = klucz API, <c>sub</c> = identity, <c>name</c> = nazwa wyswietlana.
///
/// Mapowanie rola->uprawnienia (subskrypcja i kanal danych zawsze dozwolone):
/// - Sluchajacy      -> bez publish.
/// - Akceptujacy     -> publish ograniczony do kamery.
/// - Host            -> bez publish.
/// - Gosc            -> publish bez ograniczenia zrodel.
/// </summary>
public class SerwisTokenowLiveKit : ISerwisTokenowLiveKit
{
    private readonly UstawieniaLiveKit _ustawienia;

    public SerwisTokenowLiveKit(IOptions<UstawieniaLiveKit> ustawienia)
    {
        _ustawienia = ustawienia.Value;

        if (string.IsNullOrWhiteSpace(_ustawienia.ApiKey) ||
            string.IsNullOrWhiteSpace(_ustawienia.ApiSecret))
        {
            throw new InvalidOperationException(
                "Brak ustawien 'LiveKit:ApiKey' / 'LiveKit:ApiSecret' w konfiguracji -- uzupelnij appsettings przed startem API.");
        }

        // This counts UTF-8 bytes, not characters: a secret of 20 two-byte characters gives 40
        // bytes and passes, while 31 ASCII characters gives 31 bytes and fails.
        if (Encoding.UTF8.GetByteCount(_ustawienia.ApiSecret) < 32)
        {
            throw new InvalidOperationException(
                "Ustawienie 'LiveKit:ApiSecret' jest za krotkie -- HMAC-SHA256 wymaga co najmniej 32 znakow (256 bitow).");
        }
    }

    public string WygenerujToken(string identity, string nazwaWyswietlana, RolaUzytkownika rola, string nazwaPokoju)
    {
        if (string.IsNullOrWhiteSpace(identity))
        {
            throw new ArgumentException("Identity jest wymagane do wygenerowania tokenu LiveKit.", nameof(identity));
        }

        if (string.IsNullOrWhiteSpace(nazwaWyswietlana))
        {
            throw new ArgumentException("Nazwa wyswietlana (nick) jest wymagana do wygenerowania tokenu LiveKit.", nameof(nazwaWyswietlana));
        }

        if (string.IsNullOrWhiteSpace(nazwaPokoju))
        {
            throw new ArgumentException("Nazwa pokoju jest wymagana do wygenerowania tokenu LiveKit.", nameof(nazwaPokoju));
        }

        // Every role gets subscribe rights. Any enum value not listed falls back to the same
        // no-publish grant as a listener or host.
        var (mozePublikowac, mozeSubskrybowac, zrodlaPublikacji) = rola switch
        {
            RolaUzytkownika.Sluchajacy => (false, true, Array.Empty<string>()),
            RolaUzytkownika.Akceptujacy => (true, true, new[] { "camera" }),
            RolaUzytkownika.Host => (false, true, Array.Empty<string>()),
            RolaUzytkownika.Gosc => (true, true, Array.Empty<string>()),
            _ => (false, true, Array.Empty<string>())
        };

        var teraz = DateTime.UtcNow;
        // With the default lifetime of 21600 seconds, exp is six hours after nbf. A zero lifetime
        // makes nbf and exp equal.
        var expiracja = teraz.AddSeconds(_ustawienia.CzasZyciaSekundy);

        var uprawnienia = new Dictionary<string, object>
        {
            ["roomJoin"] = true,
            ["room"] = nazwaPokoju,
            ["canPublish"] = mozePublikowac,
            ["canSubscribe"] = mozeSubskrybowac,
            ["canPublishData"] = true
        };

        // The source restriction is added only when the list is non-empty. A guest's empty list
        // therefore leaves the key out, which means publishing from any source. Roles without
        // publish rights also omit it, but for them canPublish is already false.
        if (zrodlaPublikacji.Length > 0)
        {
            uprawnienia["canPublishSources"] = zrodlaPublikacji;
        }

        // sub carries the identity and name carries the display nickname. The jti is a new GUID,
        // so two tokens issued in the same second still differ.
        var payload = new JwtPayload
        {
            ["iss"] = _ustawienia.ApiKey,
            ["sub"] = identity,
            ["name"] = nazwaWyswietlana,
            ["nbf"] = EpochTime.GetIntDate(teraz),
            ["exp"] = EpochTime.GetIntDate(expiracja),
            ["jti"] = Guid.NewGuid().ToString(),
            ["video"] = uprawnienia
        };

        // Signing needs only the API key and secret, so tokens can be produced even when Url is
        // empty and the room-permission service skips its calls.
        var klucz = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_ustawienia.ApiSecret));
        var poswiadczenia = new SigningCredentials(klucz, SecurityAlgorithms.HmacSha256);

        var token = new JwtSecurityToken(new JwtHeader(poswiadczenia), payload);
        return new JwtSecurityTokenHandler().WriteToken(token);
    }
}
