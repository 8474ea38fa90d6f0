/*
 * Pushes permission changes into an active LiveKit room so they take effect at once, without
 * waiting for the participant's next token. The two public operations only choose a list of
 * publish sources and hand it to one shared sender. The sender builds an UpdateParticipant request
 * for the Twirp room service, signs it with a short-lived room-admin JWT, and turns the configured
 * websocket URL into an HTTP one. Missing settings, non-success replies and any exception are
 * logged as warnings and never rethrown, so callers can await these methods without handling
 * LiveKit failures.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using OblaRo.Application.Interfejsy;

namespace OblaRo.Infrastructure.LiveKit;

/// <summary>
/// Implementacja <see cref="ISerwisAdministracjiLiveKit"/> wymuszajaca natychmiastowa zmiane uprawnien uczestnika w aktywnym pokoju
/// przez wywolanie endpointu <c>UpdateParticipant</c> z prawami administratora pokoju, bez czekania az uczestnik
/// odswiezy swoj token. Bledy sa jedynie logowane -- kolejny token uczestnika i tak bedzie mial wlasciwe uprawnienia.
/// </summary>
public class SerwisAdministracjiLiveKit : ISerwisAdministracjiLiveKit
{
    private readonly HttpClient _httpClient;
    private readonly UstawieniaLiveKit _ustawienia;
    private readonly ILogger<SerwisAdministracjiLiveKit> _logger;

    public SerwisAdministracjiLiveKit(
        HttpClient httpClient,
        IOptions<UstawieniaLiveKit> ustawienia,
        ILogger<SerwisAdministracjiLiveKit> logger)
    {
        _httpClient = httpClient;
        _ustawienia = ustawienia.Value;
        _logger = logger;
    }

    public Task UstawUprawnieniaMikrofonuAsync(string identity, string nazwaPokoju, bool mikrofonWlaczony, CancellationToken token = default)
    {
        // With the microphone on, the participant may publish camera and microphone; with it off,
        // camera only. In both cases the list is non-empty, so canPublish stays true in the
        // request.
        var zrodla = mikrofonWlaczony ? new[] { "camera", "microphone" } : new[] { "camera" };
        return WyslijAktualizacjeUprawnienAsync(identity, nazwaPokoju, zrodla, "mikrofonu", token);
    }

    /// <summary>
    /// Passing an empty source list makes the sender set canPublish to false, which removes all
    /// publishing while keeping subscribe and data rights.
    /// </summary>
    public Task OdbierzUprawnieniaScenyAsync(string identity, string nazwaPokoju, CancellationToken token = default)
        => WyslijAktualizacjeUprawnienAsync(identity, nazwaPokoju, Array.Empty<string>(), "sceny", token);

    private async Task WyslijAktualizacjeUprawnienAsync(string identity, string nazwaPokoju, string[] zrodlaPublikacji, string opisOperacji, CancellationToken token)
    {
        // If any of the three settings is blank, the method only logs and returns. No HTTP call is
        // made and no token is signed.
        if (string.IsNullOrWhiteSpace(_ustawienia.Url) ||
            string.IsNullOrWhiteSpace(_ustawienia.ApiKey) ||
            string.IsNullOrWhiteSpace(_ustawienia.ApiSecret))
        {
            _logger.LogWarning(
                "Pominieto wymuszenie uprawnien {OpisOperacji} w LiveKit -- serwer LiveKit nie jest jeszcze skonfigurowany.",
                opisOperacji);
            return;
        }

        // Building the admin token, sending the request and reading the error body are all inside
        // this try. A cancelled token also ends up in the catch and is logged rather than
        // propagated.
        try
        {
            // The permission block is sent in full on every call. canSubscribe and canPublishData
            // are always true, and canPublish is derived from whether any sources were given: for
            // example, the camera-only list gives true and an empty list gives false.
            var cialo = new Dictionary<string, object>
            {
                ["room"] = nazwaPokoju,
                ["identity"] = identity,
                ["permission"] = new Dictionary<string, object>
                {
                    ["canSubscribe"] = true,
                    ["canPublish"] = zrodlaPublikacji.Length > 0,
                    ["canPublishData"] = true,
                    ["canPublishSources"] = zrodlaPublikacji
                }
            };

            // The Twirp endpoint is reached over plain HTTP(S), so the ws/wss scheme from the
            // settings has to be rewritten before the path is appended.
            var adresHttp = ZamienNaAdresHttp(_ustawienia.Url);
            using var zadanie = new HttpRequestMessage(HttpMethod.Post, $"{adresHttp}/twirp/livekit.RoomService/UpdateParticipant");
            zadanie.Content = JsonContent.Create(cialo);
            // A new admin token is generated for every request, scoped to this room only.
            zadanie.Headers.Authorization = new AuthenticationHeaderValue("Bearer", WygenerujTokenAdmina(nazwaPokoju));

            using var odpowiedz = await _httpClient.SendAsync(zadanie, token);
            // A non-success status is logged together with the response body and is not raised,
            // matching how exceptions are handled below.
            if (!odpowiedz.IsSuccessStatusCode)
            {
                var tresc = await odpowiedz.Content.ReadAsStringAsync(token);
                _logger.LogWarning(
                    "LiveKit UpdateParticipant ({OpisOperacji}) zwrocil {StatusKod} dla uczestnika {Identity} w pokoju {Pokoj} -- stan w bazie i tak jest juz poprawny, kolejny token uczestnika bedzie mial wlasciwe uprawnienia. Tresc: {Tresc}",
                    opisOperacji, (int)odpowiedz.StatusCode, identity, nazwaPokoju, tresc);
            }
        }
        catch (Exception wyjatek)
        {
            _logger.LogWarning(wyjatek, "Nie udalo sie natychmiast wymusic uprawnien {OpisOperacji} w LiveKit dla uczestnika {Identity} w pokoju {Pokoj}.",
                opisOperacji, identity, nazwaPokoju);
        }
    }

    /// <summary>
    /// Tworzenie tokenu admina pokoju (niezbedne <c>UpdateParticipant</c> po stronie LiveKit). Krotki czas zycia, bo
    /// kazde zadanie generuje nowy.
    /// </summary>
    private string WygenerujTokenAdmina(string nazwaPokoju)
    {
        // The token is valid from now until 60 seconds later, which is enough for the single
        // request it signs.
        var teraz = DateTime.UtcNow;
        var uprawnienia = new Dictionary<string, object>
        {
            ["roomAdmin"] = true,
            ["room"] = nazwaPokoju
        };

        // The issuer is the API key, and the video claim grants room-admin rights for only the
        // named room, which UpdateParticipant requires.
        var payload = new JwtPayload
        {
            ["iss"] = _ustawienia.ApiKey,
            ["sub"] = "oblaro-admin",
            ["nbf"] = EpochTime.GetIntDate(teraz),
            ["exp"] = EpochTime.GetIntDate(teraz.AddSeconds(60)),
            ["jti"] = Guid.NewGuid().ToString(),
            ["video"] = uprawnienia
        };

        // The secret's UTF-8 bytes are used directly as the HMAC-SHA256 key, the same way the
        // participant token service signs its tokens.
        var klucz = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_ustawienia.ApiSecret));
        var token = new JwtSecurityToken(new JwtHeader(new SigningCredentials(klucz, SecurityAlgorithms.HmacSha256)), payload);
        return new JwtSecurityTokenHandler().WriteToken(token);
    }

    /// <summary>
    /// Twirp API LiveKit-a (na ktorym siedzi <c>UpdateParticipant</c>) dziala przez zwykle HTTP(S), a nie po websocketach.
    /// </summary>
    private static string ZamienNaAdresHttp(string urlWebSocket)
    {
        if (urlWebSocket.StartsWith("wss://", StringComparison.OrdinalIgnoreCase)) return "https://" + urlWebSocket["wss://".Length..];
        if (urlWebSocket.StartsWith("ws://", StringComparison.OrdinalIgnoreCase)) return "http://" + urlWebSocket["ws://".Length..];
        return urlWebSocket;
    }
}
