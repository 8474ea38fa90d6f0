/*
 * Runs the event chat. Join, send and both history reads first resolve the latest event and act
 * only within it. Sending must pass membership, ban, mute and rate-limit checks before a message
 * is built. Domain factories validate nick and content, and any WyjatekDomenowy they throw becomes
 * a failed result carrying its message. Repositories only queue changes, which are persisted by
 * the following ZapiszZmianyAsync call. Moderation actions find a message or participant by id
 * alone, with no event check.
 */
using Microsoft.Extensions.Logging;
using OblaRo.Application.DTO;
using OblaRo.Application.Interfejsy;
using OblaRo.Application.Komendy;
using OblaRo.Domain.Encje;
using OblaRo.Domain.Wyjatki;

namespace OblaRo.Application.Serwisy;

public sealed class SerwisCzatu : ISerwisCzatu
{
    /// <summary>
    /// Shared failure text used by join and send when no event exists.
    /// </summary>
    private const string BladBrakWydarzenia = "Brak aktywnego wydarzenia, sprobuj pozniej.";
    /// <summary>
    /// Limit passed to PobierzHistorieAsync for both the public and the host history.
    /// </summary>
    private const int LiczbaWiadomosciHistorii = 50;
    /// <summary>
    /// Minimum gap between one participant's messages. A message 1.4 s after the previous one is
    /// refused, and one at exactly 2 s passes because the check is strictly less-than.
    /// </summary>
    private static readonly TimeSpan OdstepMiedzyWiadomosciami = TimeSpan.FromSeconds(2);

    private readonly IRepozytoriumWydarzen _repozytoriumWydarzen;
    private readonly IRepozytoriumCzatu _repozytoriumCzatu;
    private readonly IJednostkaPracy _jednostkaPracy;
    private readonly ILogger<SerwisCzatu> _logger;

    public SerwisCzatu(
        IRepozytoriumWydarzen repozytoriumWydarzen,
        IRepozytoriumCzatu repozytoriumCzatu,
        IJednostkaPracy jednostkaPracy,
        ILogger<SerwisCzatu> logger)
    {
        _repozytoriumWydarzen = repozytoriumWydarzen;
        _repozytoriumCzatu = repozytoriumCzatu;
        _jednostkaPracy = jednostkaPracy;
        _logger = logger;
    }

    public async Task<WynikOperacji<OdpowiedzDolaczeniaDoCzatuDto>> DolaczAsync(
        DolaczDoCzatuKomenda komenda,
        CancellationToken token = default)
    {
        // The most recent event is treated as the active one; no other status is checked here.
        var wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
        if (wydarzenie is null)
        {
            _logger.LogInformation("Proba dolaczenia do czatu bez zadnego wydarzenia w bazie.");
            return WynikOperacji<OdpowiedzDolaczeniaDoCzatuDto>.Niepowodzenie(BladBrakWydarzenia);
        }

        UczestnikCzatu uczestnik;
        // Nick rules live in the domain factory, and a rule breach reaches the caller as a failure
        // with the domain message.
        try
        {
            uczestnik = UczestnikCzatu.Dolacz(wydarzenie.Id, komenda.Nick);
        }
        catch (WyjatekDomenowy wyjatek)
        {
            return WynikOperacji<OdpowiedzDolaczeniaDoCzatuDto>.Niepowodzenie(wyjatek.Message);
        }

        _repozytoriumCzatu.DodajUczestnika(uczestnik);
        // Without this save the participant is only queued and is never persisted.
        await _jednostkaPracy.ZapiszZmianyAsync(token);

        _logger.LogInformation(
            "Uczestnik czatu {UczestnikCzatuId} dolaczyl do czatu wydarzenia {WydarzenieId}.",
            uczestnik.Id,
            wydarzenie.Id);

        // The returned id is what the client must later send as UczestnikCzatuId when posting
        // messages.
        return WynikOperacji<OdpowiedzDolaczeniaDoCzatuDto>.Ok(new OdpowiedzDolaczeniaDoCzatuDto(uczestnik.Id));
    }

    public async Task<WynikOperacji<WiadomoscCzatuHostaDto>> WyslijWiadomoscAsync(
        WyslijWiadomoscKomenda komenda,
        CancellationToken token = default)
    {
        var wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
        if (wydarzenie is null)
        {
            return WynikOperacji<WiadomoscCzatuHostaDto>.Niepowodzenie(BladBrakWydarzenia);
        }

        var uczestnik = await _repozytoriumCzatu.ZnajdzUczestnikaPoIdAsync(komenda.UczestnikCzatuId, token);
        // An id from an earlier event is rejected the same way as an unknown one, so a new event
        // means joining again.
        if (uczestnik is null || uczestnik.WydarzenieId != wydarzenie.Id)
        {
            return WynikOperacji<WiadomoscCzatuHostaDto>.Niepowodzenie("Nie znaleziono uczestnika czatu o podanym identyfikatorze.");
        }

        // Ban is checked before mute, so a participant who is both gets the ban message.
        if (uczestnik.Zbanowany)
        {
            return WynikOperacji<WiadomoscCzatuHostaDto>.Niepowodzenie("Zostales zbanowany na czacie i nie mozesz pisac wiadomosci.");
        }

        if (uczestnik.Wyciszony)
        {
            return WynikOperacji<WiadomoscCzatuHostaDto>.Niepowodzenie("Zostales wyciszony na czacie i nie mozesz teraz pisac wiadomosci.");
        }

        var ostatnia = await _repozytoriumCzatu.PobierzOstatniaWiadomoscUczestnikaAsync(uczestnik.Id, token);
        // A participant with no previous message passes; otherwise the current UTC time is
        // compared with when the last message was sent.
        if (ostatnia is not null && DateTime.UtcNow - ostatnia.WyslanoUtc < OdstepMiedzyWiadomosciami)
        {
            return WynikOperacji<WiadomoscCzatuHostaDto>.Niepowodzenie("Piszesz za szybko, poczekaj chwile.");
        }

        WiadomoscCzatu wiadomosc;
        try
        {
            // The participant's current nick is copied onto the message at send time.
            wiadomosc = WiadomoscCzatu.Wyslij(wydarzenie.Id, uczestnik.Id, uczestnik.Nick, komenda.Tresc);
        }
        catch (WyjatekDomenowy wyjatek)
        {
            return WynikOperacji<WiadomoscCzatuHostaDto>.Niepowodzenie(wyjatek.Message);
        }

        _repozytoriumCzatu.DodajWiadomosc(wiadomosc);
        await _jednostkaPracy.ZapiszZmianyAsync(token);

        // Here the last field is the sender's participant id, while host history fills the same
        // position from NadawcaTozsamoscId.
        return WynikOperacji<WiadomoscCzatuHostaDto>.Ok(new WiadomoscCzatuHostaDto(
            wiadomosc.Id,
            wiadomosc.Nick,
            wiadomosc.Tresc,
            wiadomosc.WyslanoUtc,
            uczestnik.Id));
    }

    public async Task<WynikOperacji<List<WiadomoscCzatuDto>>> PobierzHistorieAsync(CancellationToken token = default)
    {
        var wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
        if (wydarzenie is null)
        {
            // With no event, history is an empty success rather than a failure, unlike join and
            // send.
            return WynikOperacji<List<WiadomoscCzatuDto>>.Ok(new List<WiadomoscCzatuDto>());
        }

        var historia = await _repozytoriumCzatu.PobierzHistorieAsync(wydarzenie.Id, LiczbaWiadomosciHistorii, token);
        // The public view drops sender identity; the host variant below keeps it.
        var wynik = historia.Select(w => new WiadomoscCzatuDto(w.Id, w.Nick, w.Tresc, w.WyslanoUtc)).ToList();

        return WynikOperacji<List<WiadomoscCzatuDto>>.Ok(wynik);
    }

    public async Task<WynikOperacji<List<WiadomoscCzatuHostaDto>>> PobierzHistorieDlaHostaAsync(CancellationToken token = default)
    {
        var wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
        if (wydarzenie is null)
        {
            return WynikOperacji<List<WiadomoscCzatuHostaDto>>.Ok(new List<WiadomoscCzatuHostaDto>());
        }

        var historia = await _repozytoriumCzatu.PobierzHistorieAsync(wydarzenie.Id, LiczbaWiadomosciHistorii, token);
        var wynik = historia.Select(w => new WiadomoscCzatuHostaDto(
            w.Id,
            w.Nick,
            w.Tresc,
            w.WyslanoUtc,
            w.NadawcaTozsamoscId)).ToList();

        return WynikOperacji<List<WiadomoscCzatuHostaDto>>.Ok(wynik);
    }

    public async Task<WynikOperacji> UsunWiadomoscAsync(Guid wiadomoscId, CancellationToken token = default)
    {
        var wiadomosc = await _repozytoriumCzatu.ZnajdzWiadomoscPoIdAsync(wiadomoscId, token);
        if (wiadomosc is null)
        {
            return WynikOperacji.Niepowodzenie("Nie znaleziono wiadomosci o podanym identyfikatorze.");
        }

        // The message entity changes its own state and is not removed from the repository here;
        // the save persists that change.
        wiadomosc.Usun();
        await _jednostkaPracy.ZapiszZmianyAsync(token);
        return WynikOperacji.Ok();
    }

    public async Task<WynikOperacji> WyciszAsync(Guid uczestnikCzatuId, CancellationToken token = default)
    {
        var uczestnik = await _repozytoriumCzatu.ZnajdzUczestnikaPoIdAsync(uczestnikCzatuId, token);
        if (uczestnik is null)
        {
            return WynikOperacji.Niepowodzenie("Nie znaleziono uczestnika czatu o podanym identyfikatorze.");
        }

        // Mute state is what WyslijWiadomoscAsync checks, so it takes effect on the participant's
        // next send once saved.
        uczestnik.Wycisz();
        await _jednostkaPracy.ZapiszZmianyAsync(token);
        return WynikOperacji.Ok();
    }

    public async Task<WynikOperacji> OdciszAsync(Guid uczestnikCzatuId, CancellationToken token = default)
    {
        var uczestnik = await _repozytoriumCzatu.ZnajdzUczestnikaPoIdAsync(uczestnikCzatuId, token);
        if (uczestnik is null)
        {
            return WynikOperacji.Niepowodzenie("Nie znaleziono uczestnika czatu o podanym identyfikatorze.");
        }

        uczestnik.Odcisz();
        await _jednostkaPracy.ZapiszZmianyAsync(token);
        return WynikOperacji.Ok();
    }

    public async Task<WynikOperacji> ZbanujAsync(Guid uczestnikCzatuId, CancellationToken token = default)
    {
        var uczestnik = await _repozytoriumCzatu.ZnajdzUczestnikaPoIdAsync(uczestnikCzatuId, token);
        if (uczestnik is null)
        {
            return WynikOperacji.Niepowodzenie("Nie znaleziono uczestnika czatu o podanym identyfikatorze.");
        }

        // A banned participant is refused by WyslijWiadomoscAsync before the mute and rate-limit
        // checks.
        uczestnik.Zbanuj();
        await _jednostkaPracy.ZapiszZmianyAsync(token);
        return WynikOperacji.Ok();
    }
}
