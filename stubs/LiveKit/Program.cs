// ZASTEPCZY SERWER LIVEKIT (stand-in), nie prawdziwy LiveKit: zaden pakiet nie daje tu serwera LiveKit.
// Odpowiada tylko na POST /twirp/livekit.RoomService/UpdateParticipant, jak wola go SerwisAdministracjiLiveKit:
// sprawdza podpis HS256 tokenu Bearer kluczem i sekretem z ustawien "LiveKit" (401, gdy sie nie zgadza),
// trzyma w pamieci uprawnienia kazdego uczestnika w kazdym pokoju, loguje zmiane w jednej linii
// i odpowiada tozsamoscia oraz uprawnieniami uczestnika. Nie przenosi obrazu ani dzwieku, nie ma pokoi ani polaczen WebRTC.
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders().AddSimpleConsole(opcje => opcje.SingleLine = true);
var app = builder.Build();

var kluczApi = app.Configuration["LiveKit:ApiKey"] ?? string.Empty;
var parametry = new TokenValidationParameters
{
    ValidIssuer = kluczApi,
    ValidateAudience = false,
    ValidAlgorithms = [SecurityAlgorithms.HmacSha256],
    IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(app.Configuration["LiveKit:ApiSecret"] ?? string.Empty))
};
var uprawnienia = new ConcurrentDictionary<(string Pokoj, string Identity), JsonElement>();
var handler = new JsonWebTokenHandler();

app.MapPost("/twirp/livekit.RoomService/UpdateParticipant", async (HttpRequest zadanie, JsonElement cialo) =>
{
    var naglowek = zadanie.Headers.Authorization.ToString();
    var token = naglowek.StartsWith("Bearer ", StringComparison.Ordinal) ? naglowek["Bearer ".Length..] : string.Empty;
    var walidacja = await handler.ValidateTokenAsync(token, parametry);
    if (!walidacja.IsValid)
    {
        app.Logger.LogWarning("Odrzucono UpdateParticipant -- niepoprawny token: {Blad}", walidacja.Exception?.Message);
        return Results.Unauthorized();
    }

    var pokoj = cialo.GetProperty("room").GetString()!;
    var identity = cialo.GetProperty("identity").GetString()!;
    var uprawnienie = cialo.GetProperty("permission").Clone();
    uprawnienia[(pokoj, identity)] = uprawnienie;
    app.Logger.LogInformation("UpdateParticipant pokoj={Pokoj} identity={Identity} canPublish={MozePublikowac} canPublishSources={Zrodla}",
        pokoj, identity, uprawnienie.GetProperty("canPublish").GetBoolean(), uprawnienie.GetProperty("canPublishSources").GetRawText());

    return Results.Json(new { identity, permission = uprawnienie });
});

app.Run();
