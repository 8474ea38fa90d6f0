/*
 * Builds the API host with Serilog logging, options bound from the Jwt, BlokadaLogowania and
 * LiveKit sections, and a PostgreSQL EF Core context with scoped repositories and services. It
 * also sets up JWT cookie authentication, controllers and the SignalR hub. Outside the Testing
 * environment, startup resolves the token generators eagerly and applies pending migrations before
 * serving. In Development it also seeds a host account and an event. Security headers are added
 * first, and authentication runs before authorization so endpoint checks see the user.
 */
using System.Text;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using OblaRo.Api.Controllers;
using OblaRo.Api.Hubs;
using OblaRo.Api.Monitoring;
using OblaRo.Application.Interfejsy;
using OblaRo.Application.Serwisy;
using OblaRo.Infrastructure.Audio;
using OblaRo.Infrastructure.Autoryzacja;
using OblaRo.Infrastructure.BazaDanych;
using OblaRo.Infrastructure.LiveKit;
using OblaRo.Infrastructure.Logowanie;
using OblaRo.Infrastructure.Repozytoria;
using Serilog;

var builder = WebApplication.CreateBuilder(args);

// With dispose: true the host disposes the built logger on shutdown, flushing its sinks; log files
// go under the content root's logs folder.
builder.Host.UseSerilog(KonfiguracjaSerilog.Zbuduj(
    builder.Configuration, Path.Combine(builder.Environment.ContentRootPath, "logs")).CreateLogger(), dispose: true);

builder.Services.Configure<UstawieniaJwt>(builder.Configuration.GetSection("Jwt"));
builder.Services.Configure<UstawieniaBlokadyLogowania>(builder.Configuration.GetSection("BlokadaLogowania"));
builder.Services.Configure<UstawieniaLiveKit>(builder.Configuration.GetSection("LiveKit"));

builder.Services.AddDbContext<KontekstBazyDanych>(opcje => opcje.UseNpgsql(builder.Configuration.GetConnectionString("Baza")));
builder.Services.AddScoped<IJednostkaPracy, JednostkaPracy>();
builder.Services.AddScoped<IRepozytoriumUzytkownikow, RepozytoriumUzytkownikow>();
builder.Services.AddScoped<IRepozytoriumWydarzen, RepozytoriumWydarzen>();
builder.Services.AddScoped<IRepozytoriumPoczekalni, RepozytoriumPoczekalni>();
builder.Services.AddScoped<IRepozytoriumSceny, RepozytoriumSceny>();
builder.Services.AddScoped<IRepozytoriumHistoriiMikrofonu, RepozytoriumHistoriiMikrofonu>();
builder.Services.AddScoped<IRepozytoriumUtworow, RepozytoriumUtworow>();
builder.Services.AddScoped<IRepozytoriumPlaylisty, RepozytoriumPlaylisty>();
builder.Services.AddScoped<IRepozytoriumCzatu, RepozytoriumCzatu>();

builder.Services.AddSingleton<IUslugaHaszowaniaHasel, UslugaHaszowaniaHasel>();
builder.Services.AddSingleton<IUslugaHaszowaniaSekretowSesji, UslugaHaszowaniaSekretowSesji>();
builder.Services.AddSingleton<IGeneratorTokenowJwt, GeneratorTokenowJwt>();
builder.Services.AddSingleton<ISerwisTokenowLiveKit, SerwisTokenowLiveKit>();
// A typed client: the admin service receives its HttpClient from the client factory and is itself
// registered as transient.
builder.Services.AddHttpClient<ISerwisAdministracjiLiveKit, SerwisAdministracjiLiveKit>();

// Serwisy, ktorych konstruktory biora zwykle wartosci, dostaja je z ustawien.
static UstawieniaLiveKit LiveKit(IServiceProvider sp) => sp.GetRequiredService<IOptions<UstawieniaLiveKit>>().Value;
// ActivatorUtilities resolves the other constructor parameters from DI and binds the explicit
// arguments by type, so CzasBlokadySekund of 300 becomes a five-minute TimeSpan.
builder.Services.AddScoped<ISerwisLogowania>(sp =>
{
    var blokada = sp.GetRequiredService<IOptions<UstawieniaBlokadyLogowania>>().Value;
    return ActivatorUtilities.CreateInstance<SerwisLogowania>(sp, blokada.MaksymalnaLiczbaProb, TimeSpan.FromSeconds(blokada.CzasBlokadySekund));
});
// Url and room name are both strings, so ActivatorUtilities binds them in constructor-parameter
// order; the waiting room service gets the waiting room name instead of the main one.
builder.Services.AddScoped<ISerwisDostepuLiveKit>(sp => ActivatorUtilities.CreateInstance<SerwisDostepuLiveKit>(sp, LiveKit(sp).Url, LiveKit(sp).NazwaPokojuGlowna));
builder.Services.AddScoped<ISerwisPoczekalni>(sp => ActivatorUtilities.CreateInstance<SerwisPoczekalni>(sp, LiveKit(sp).Url, LiveKit(sp).NazwaPokojuPoczekalnia));
builder.Services.AddScoped<ISerwisSceny>(sp => ActivatorUtilities.CreateInstance<SerwisSceny>(sp, LiveKit(sp).Url, LiveKit(sp).NazwaPokojuGlowna));
builder.Services.AddScoped<ISerwisMikrofonu>(sp => ActivatorUtilities.CreateInstance<SerwisMikrofonu>(sp, LiveKit(sp).NazwaPokojuGlowna));
builder.Services.AddScoped<ISerwisWydarzen, SerwisWydarzen>();
builder.Services.AddScoped<ISerwisZarzadzaniaWydarzeniem, SerwisZarzadzaniaWydarzeniem>();
builder.Services.AddScoped<ISerwisMuzyki, SerwisMuzyki>();
builder.Services.AddScoped<ISerwisCzatu, SerwisCzatu>();

// Hub instances are created per invocation, so connection state shared by every connection has to
// live in this singleton.
builder.Services.AddSingleton<LicznikPolaczenSignalR>();
// Singleton is valid because IHubContext is itself a singleton, so both scoped and hosted services
// can depend on it.
builder.Services.AddSingleton<IRozgloszenieZdarzenImprezy, RozgloszenieZdarzenImprezy>();
builder.Services.AddHostedService<SerwisTimeraMikrofonu>();

// Token JWT z GeneratorTokenowJwt przychodzi w ciasteczku HttpOnly ustawianym przy logowaniu.
builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(opcje => opcje.Events = new JwtBearerEvents
{
    OnMessageReceived = kontekst =>
    {
        // If the cookie is absent, Token stays null and the JWT handler falls back to the
        // Authorization header.
        kontekst.Token = kontekst.Request.Cookies[LogowanieController.NazwaCiasteczka];
        return Task.CompletedTask;
    }
});
// Registered through AddOptions so UstawieniaJwt is read from DI when the bearer options are first
// built, not while services are being registered.
builder.Services.AddOptions<JwtBearerOptions>(JwtBearerDefaults.AuthenticationScheme)
    .Configure<IOptions<UstawieniaJwt>>((opcje, jwt) => opcje.TokenValidationParameters = new TokenValidationParameters
    {
        ValidIssuer = jwt.Value.Wydawca,
        ValidAudience = jwt.Value.Odbiorca,
        // Bez sekretu nie powstaje zaden token, wiec nie ma czym go sprawdzac.
        IssuerSigningKey = string.IsNullOrEmpty(jwt.Value.Sekret) ? null : new SymmetricSecurityKey(Encoding.UTF8.GetBytes(jwt.Value.Sekret))
    });
builder.Services.AddAuthorization();

// Reguly danych wejsciowych sprawdzaja serwisy i encje; ich bledy wracaja jako 400 z polem "blad".
builder.Services.AddControllers(opcje => opcje.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true)
    .AddJsonOptions(opcje => opcje.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter()));
builder.Services.AddSignalR();

var app = builder.Build();

// Registered before authentication and the endpoints, so every response, including 401 replies,
// carries these headers; they are set before dalej because the response may start inside it.
app.Use(async (kontekst, dalej) =>
{
    var naglowki = kontekst.Response.Headers;
    naglowki["X-Content-Type-Options"] = "nosniff";
    naglowki["X-Frame-Options"] = "DENY";
    naglowki["Referrer-Policy"] = "strict-origin-when-cross-origin";
    naglowki["Content-Security-Policy"] = "default-src 'self'; script-src 'self'; frame-ancestors 'none'";
    await dalej();
});

// The Testing environment skips the eager token checks, migrations and seeding.
if (!app.Environment.IsEnvironment("Testing"))
{
    // Generatory tokenow sprawdzaja sekrety w konstruktorach: bledna konfiguracja zatrzymuje start, nie pierwsze logowanie.
    app.Services.GetRequiredService<IGeneratorTokenowJwt>();
    app.Services.GetRequiredService<ISerwisTokenowLiveKit>();

    // KontekstBazyDanych is scoped and cannot come from the root provider; this scope is disposed
    // when the block ends.
    using var zakres = app.Services.CreateScope();
    var kontekst = zakres.ServiceProvider.GetRequiredService<KontekstBazyDanych>();
    // Pending migrations are applied before the server starts accepting requests.
    await kontekst.Database.MigrateAsync();

    if (app.Environment.IsDevelopment())
    {
        var logger = zakres.ServiceProvider.GetRequiredService<ILogger<Program>>();
        // Seeding hashes with the same registered password hasher that login uses.
        await SeedDanych.SeedujKontoHostaDevAsync(kontekst, zakres.ServiceProvider.GetRequiredService<IUslugaHaszowaniaHasel>(), app.Configuration, logger);
        await SeedDanych.SeedujWydarzenieDevAsync(kontekst, logger);
    }
}

app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
// No authorization is required to connect, so viewers can join; host-only access is checked inside
// DolaczDoGrupyHosta.
app.MapHub<StanImprezyHub>("/hub/impreza");

app.Run();

public partial class Program;
