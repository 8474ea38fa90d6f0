/*
 * Controls a single microphone grant on the most recent event. A participant who is on stage can
 * be given the microphone for 1 to 300 seconds, and it can be taken back by hand or after the time
 * runs out. The event entity holds the shared state, which is the active participant id and the
 * end time. Granting and revoking each change that state and the microphone history, save through
 * the unit of work, and only then switch the participant's publishing permission in the LiveKit
 * room given at construction. A participant must be granted before the microphone can be revoked,
 * and only one participant can hold it at a time.
 */
using Microsoft.Extensions.Logging;
using OblaRo.Application.DTO;
using OblaRo.Application.Interfejsy;
using OblaRo.Domain.Encje;
using OblaRo.Domain.Enumy;

namespace OblaRo.Application.Serwisy;

public sealed class SerwisMikrofonu : ISerwisMikrofonu
{
    /// <summary>
    /// Shared failure text used when there is no event to act on.
    /// </summary>
    private const string BladBrakWydarzenia = "Brak aktywnego wydarzenia, sprobuj pozniej.";
    /// <summary>
    /// Upper bound of the grant length in seconds; 301 is rejected, while 300 (five minutes) is
    /// accepted.
    /// </summary>
    private const int MaksymalnyCzasSekundy = 300;

    private readonly IRepozytoriumWydarzen _repozytoriumWydarzen;
    private readonly IRepozytoriumPoczekalni _repozytoriumPoczekalni;
    private readonly IRepozytoriumSceny _repozytoriumSceny;
    private readonly IRepozytoriumHistoriiMikrofonu _repozytoriumHistoriiMikrofonu;
    private readonly ISerwisAdministracjiLiveKit _serwisAdministracjiLiveKit;
    private readonly IJednostkaPracy _jednostkaPracy;
    /// <summary>
    /// Room name used for every LiveKit permission change this service makes.
    /// </summary>
    private readonly string _nazwaPokojuGlowna;
    private readonly ILogger<SerwisMikrofonu> _logger;

    public SerwisMikrofonu(
        IRepozytoriumWydarzen repozytoriumWydarzen,
        IRepozytoriumPoczekalni repozytoriumPoczekalni,
        IRepozytoriumSceny repozytoriumSceny,
        IRepozytoriumHistoriiMikrofonu repozytoriumHistoriiMikrofonu,
        ISerwisAdministracjiLiveKit serwisAdministracjiLiveKit,
        IJednostkaPracy jednostkaPracy,
        string nazwaPokojuGlowna,
        ILogger<SerwisMikrofonu> logger)
    {
        _repozytoriumWydarzen = repozytoriumWydarzen;
        _repozytoriumPoczekalni = repozytoriumPoczekalni;
        _repozytoriumSceny = repozytoriumSceny;
        _repozytoriumHistoriiMikrofonu = repozytoriumHistoriiMikrofonu;
        _serwisAdministracjiLiveKit = serwisAdministracjiLiveKit;
        _jednostkaPracy = jednostkaPracy;
        _nazwaPokojuGlowna = nazwaPokojuGlowna;
        _logger = logger;
    }

    /// <summary>
    /// Having no event is not an error here: the result is success with the slot, nick and end time
    /// all null.
    /// </summary>
    public async Task<WynikOperacji<StanMikrofonuDto>> PobierzStanAsync(CancellationToken token = default)
    {
        var wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
        if (wydarzenie is null)
            return WynikOperacji<StanMikrofonuDto>.Ok(new StanMikrofonuDto(null, null, null));

        return WynikOperacji<StanMikrofonuDto>.Ok(await BudowniczyStanuMikrofonu.ZbudujAsync(
            wydarzenie, _repozytoriumPoczekalni, _repozytoriumSceny, token));
    }

    /// <summary>
    /// The checks run in order: the duration range, then that an event exists, that the participant
    /// belongs to it, that they are on stage, and that no microphone is currently active. The first
    /// failed check decides the message. For example, czasSekundy of 0 fails before any repository
    /// is read.
    /// </summary>
    public async Task<WynikOperacji<StanMikrofonuDto>> PrzyznajAsync(
        Guid uczestnikId, int czasSekundy, string przyznalHostNick, CancellationToken token = default)
    {
        if (czasSekundy is <= 0 or > MaksymalnyCzasSekundy)
            return WynikOperacji<StanMikrofonuDto>.Niepowodzenie($"Czas przyznania mikrofonu musi byc miedzy 1 a {MaksymalnyCzasSekundy} sekund.");

        var wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
        if (wydarzenie is null)
            return WynikOperacji<StanMikrofonuDto>.Niepowodzenie(BladBrakWydarzenia);

        var uczestnik = await _repozytoriumPoczekalni.ZnajdzPoIdAsync(uczestnikId, token);
        // A participant from another event is reported exactly like an unknown id.
        if (uczestnik is null || uczestnik.WydarzenieId != wydarzenie.Id)
            return WynikOperacji<StanMikrofonuDto>.Niepowodzenie("Nie znaleziono uczestnika o podanym identyfikatorze.");

        if (uczestnik.Status != StatusUczestnikaOczekujacego.NaScenie)
            return WynikOperacji<StanMikrofonuDto>.Niepowodzenie($"Mikrofon mozna przyznac tylko uczestnikowi, ktory jest na scenie (aktualny status: {uczestnik.Status}).");

        // An active grant is never replaced; it has to be revoked first.
        if (wydarzenie.AktywnyMikrofonUczestnikId is not null)
            return WynikOperacji<StanMikrofonuDto>.Niepowodzenie("Mikrofon jest juz przyznany innemu uczestnikowi -- najpierw go przerwij.");

        wydarzenie.PrzyznajMikrofon(uczestnikId, czasSekundy);
        var wpisHistorii = HistoriaMikrofonu.Rozpocznij(
            wydarzenie.Id, uczestnikId, czasSekundy, przyznalHostNick);
        _repozytoriumHistoriiMikrofonu.Dodaj(wpisHistorii);
        // The grant and its history entry are saved before LiveKit is asked to enable the
        // microphone.
        await _jednostkaPracy.ZapiszZmianyAsync(token);
        _logger.LogInformation("Mikrofon przyznany uczestnikowi {UczestnikId} na {CzasSekundy}s przez hosta {HostNick}.",
            uczestnikId, czasSekundy, przyznalHostNick);

        await _serwisAdministracjiLiveKit.UstawUprawnieniaMikrofonuAsync(uczestnik.LiveKitIdentity, _nazwaPokojuGlowna, mikrofonWlaczony: true, token);

        // NumerSlotu is null if no slot is found. The end time is read from the event after
        // PrzyznajMikrofon has set it.
        var slot = await _repozytoriumSceny.ZnajdzPoUczestnikuAsync(wydarzenie.Id, uczestnikId, token);
        return WynikOperacji<StanMikrofonuDto>.Ok(new StanMikrofonuDto(
            slot?.NumerSlotu, uczestnik.Nick, wydarzenie.AktywnyMikrofonKoniecUtc));
    }

    public async Task<WynikOperacji<StanMikrofonuDto>> PrzerwijAsync(Guid uczestnikId, CancellationToken token = default)
    {
        var wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
        if (wydarzenie is null)
            return WynikOperacji<StanMikrofonuDto>.Niepowodzenie(BladBrakWydarzenia);

        // This covers both no active microphone and one held by someone else. In each case the
        // call succeeds without changing anything.
        if (wydarzenie.AktywnyMikrofonUczestnikId != uczestnikId)
        {
            // Idempotentne -- mikrofon mogl juz zostac odebrany (np. automatycznie po
            // uplywie czasu), wtedy zwracamy po prostu aktualny stan.
            return WynikOperacji<StanMikrofonuDto>.Ok(
                await BudowniczyStanuMikrofonu.ZbudujAsync(wydarzenie, _repozytoriumPoczekalni, _repozytoriumSceny, token));
        }

        var stan = await OdbierzWewnetrznieAsync(wydarzenie, uczestnikId, token);
        _logger.LogInformation("Mikrofon uczestnika {UczestnikId} przerwany recznie przez hosta.", uczestnikId);
        return WynikOperacji<StanMikrofonuDto>.Ok(stan);
    }

    /// <summary>
    /// Returns null whenever nothing was revoked, so the caller can call it repeatedly. For
    /// example, with an end time of 12:00:10 and the time now 12:00:05 it returns null. An active
    /// grant whose end time is null is revoked at once, because the future-time check fails.
    /// </summary>
    public async Task<StanMikrofonuDto?> SprawdzIOdbierzWygasleAsync(CancellationToken token = default)
    {
        var wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
        if (wydarzenie?.AktywnyMikrofonUczestnikId is not { } uczestnikId)
            return null;
        if (wydarzenie.AktywnyMikrofonKoniecUtc is { } koniec && koniec > DateTime.UtcNow)
            return null;

        var stan = await OdbierzWewnetrznieAsync(wydarzenie, uczestnikId, token);
        _logger.LogInformation("Mikrofon uczestnika {UczestnikId} odebrany automatycznie -- czas uplynal.", uczestnikId);
        return stan;
    }

    /// <summary>
    /// Shared revoke path used by the manual and the automatic case. Participant and slot are
    /// looked up first, the open history entry is closed if one exists, the event's grant is
    /// cleared and everything is saved in a single call. Only after that is LiveKit told to disable
    /// the microphone.
    /// </summary>
    private async Task<StanMikrofonuDto> OdbierzWewnetrznieAsync(
        Wydarzenie wydarzenie, Guid uczestnikId, CancellationToken token)
    {
        // A null participant does not stop the revoke; it only skips the LiveKit step and leaves
        // the nick null in the result.
        var uczestnik = await _repozytoriumPoczekalni.ZnajdzPoIdAsync(uczestnikId, token);
        var slot = await _repozytoriumSceny.ZnajdzPoUczestnikuAsync(wydarzenie.Id, uczestnikId, token);

        var otwartyWpis = await _repozytoriumHistoriiMikrofonu.ZnajdzOtwartyAsync(wydarzenie.Id, uczestnikId, token);
        otwartyWpis?.Zakoncz();

        wydarzenie.OdbierzMikrofon();
        await _jednostkaPracy.ZapiszZmianyAsync(token);

        if (uczestnik is not null)
            await _serwisAdministracjiLiveKit.UstawUprawnieniaMikrofonuAsync(uczestnik.LiveKitIdentity, _nazwaPokojuGlowna, mikrofonWlaczony: false, token);

        // The end time is always null here because no grant is active any more.
        return new StanMikrofonuDto(slot?.NumerSlotu, uczestnik?.Nick, null);
    }
}
