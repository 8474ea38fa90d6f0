/*
 * Manages the stage slots of the most recent event: it reads the stage state, changes the layout,
 * assigns and frees slots, reports a participant's status and issues LiveKit tokens for the main
 * room. Each mutating method follows the same order: it loads the latest event, changes the
 * entities, saves them once through the unit of work, then revokes LiveKit stage permissions for
 * anyone taken off stage, and finally re-reads the occupied slots with nicks to build the returned
 * state. Because revocation comes after the save, a failing LiveKit call cannot undo the database
 * change. ZwolnijSlotWewnetrznieAsync only mutates and never saves, so its callers must save
 * afterwards. The participant-facing methods first pass through ZweryfikujSekretAsync.
 */
using Microsoft.Extensions.Logging;
using OblaRo.Application.DTO;
using OblaRo.Application.Interfejsy;
using OblaRo.Application.Komendy;
using OblaRo.Domain.Encje;
using OblaRo.Domain.Enumy;

namespace OblaRo.Application.Serwisy;

public sealed class SerwisSceny : ISerwisSceny
{
    private readonly IRepozytoriumWydarzen _repozytoriumWydarzen;
    private readonly IRepozytoriumPoczekalni _repozytoriumPoczekalni;
    private readonly IRepozytoriumSceny _repozytoriumSceny;
    private readonly ISerwisTokenowLiveKit _serwisTokenowLiveKit;
    private readonly ISerwisAdministracjiLiveKit _serwisAdministracjiLiveKit;
    private readonly IUslugaHaszowaniaSekretowSesji _uslugaHaszowaniaSekretowSesji;
    private readonly IJednostkaPracy _jednostkaPracy;
    /// <summary>
    /// Injected as a plain string; when it is null or whitespace, WydajTokenScenyAsync refuses to
    /// issue tokens, and otherwise it is returned to the client together with the token.
    /// </summary>
    private readonly string _urlLiveKit;
    /// <summary>
    /// The same room name is used both when issuing stage tokens and when revoking stage
    /// permissions, so both calls refer to one LiveKit room.
    /// </summary>
    private readonly string _nazwaPokojuGlowna;
    private readonly ILogger<SerwisSceny> _logger;

    public SerwisSceny(
        IRepozytoriumWydarzen repozytoriumWydarzen,
        IRepozytoriumPoczekalni repozytoriumPoczekalni,
        IRepozytoriumSceny repozytoriumSceny,
        ISerwisTokenowLiveKit serwisTokenowLiveKit,
        ISerwisAdministracjiLiveKit serwisAdministracjiLiveKit,
        IUslugaHaszowaniaSekretowSesji uslugaHaszowaniaSekretowSesji,
        IJednostkaPracy jednostkaPracy,
        string urlLiveKit,
        string nazwaPokojuGlowna,
        ILogger<SerwisSceny> logger)
    {
        _repozytoriumWydarzen = repozytoriumWydarzen;
        _repozytoriumPoczekalni = repozytoriumPoczekalni;
        _repozytoriumSceny = repozytoriumSceny;
        _serwisTokenowLiveKit = serwisTokenowLiveKit;
        _serwisAdministracjiLiveKit = serwisAdministracjiLiveKit;
        _uslugaHaszowaniaSekretowSesji = uslugaHaszowaniaSekretowSesji;
        _jednostkaPracy = jednostkaPracy;
        _urlLiveKit = urlLiveKit;
        _nazwaPokojuGlowna = nazwaPokojuGlowna;
        _logger = logger;
    }

    public async Task<WynikOperacji<StanScenyDto>> PobierzStanScenyAsync(CancellationToken token = default)
    {
        Wydarzenie? wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
        if (wydarzenie is null)
        {
            // With no event at all, the method still returns Ok with the Slot1 layout and no
            // slots, so readers get an empty stage rather than an error.
            StanScenyDto pusty = new(UkladSceny.Slot1, new List<SlotScenyDto>());
            return WynikOperacji<StanScenyDto>.Ok(pusty);
        }

        List<SlotScenyDto> sloty = await _repozytoriumSceny.PobierzZajeteZNickamiAsync(wydarzenie.Id, token);
        StanScenyDto stan = new(wydarzenie.UkladSceny, sloty);
        return WynikOperacji<StanScenyDto>.Ok(stan);
    }

    public async Task<WynikOperacji<StanScenyDto>> ZmienUkladAsync(UkladSceny nowyUklad, CancellationToken token = default)
    {
        Wydarzenie? wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
        if (wydarzenie is null)
        {
            return WynikOperacji<StanScenyDto>.Niepowodzenie("Brak aktywnego wydarzenia, sprobuj pozniej.");
        }

        // The layout changes on the tracked entity before any slots are freed; the single save
        // below commits the layout and the freed slots together.
        wydarzenie.ZmienUklad(nowyUklad);

        // Slot numbers start at 1, so any occupied slot numbered above this count no longer fits.
        // For example, if the new layout has 2 slots, occupied slots 3 and 4 are freed and slots 1
        // and 2 keep their participants.
        int liczbaSlotow = RejestrSlotowSceny.PobierzLiczbeSlotow(nowyUklad);
        List<SlotSceny> zajeteSloty = await _repozytoriumSceny.PobierzZajeteDlaWydarzeniaAsync(wydarzenie.Id, token);
        List<UczestnikOczekujacy> uczestnicyUsunieciZeSceny = new();

        foreach (SlotSceny slotDoZwolnienia in zajeteSloty.Where(s => s.NumerSlotu > liczbaSlotow))
        {
            // The helper returns null when the slot had no participant or the participant was not
            // found, so only people who were actually taken off stage are collected for
            // revocation.
            UczestnikOczekujacy? usunieci = await ZwolnijSlotWewnetrznieAsync(slotDoZwolnienia, token);
            if (usunieci is not null)
            {
                uczestnicyUsunieciZeSceny.Add(usunieci);
            }
        }

        await _jednostkaPracy.ZapiszZmianyAsync(token);
        _logger.LogInformation("Uklad sceny wydarzenia {WydarzenieId} zmieniony na {Uklad}.", wydarzenie.Id, nowyUklad);

        // Permissions are revoked only after the save succeeds, one participant at a time, using
        // each participant's LiveKitIdentity in the main room.
        foreach (UczestnikOczekujacy usuniety in uczestnicyUsunieciZeSceny)
        {
            await _serwisAdministracjiLiveKit.OdbierzUprawnieniaScenyAsync(usuniety.LiveKitIdentity, _nazwaPokojuGlowna, token);
        }

        // The state is read again instead of reusing zajeteSloty, because freed slots must
        // disappear from the result.
        List<SlotScenyDto> sloty = await _repozytoriumSceny.PobierzZajeteZNickamiAsync(wydarzenie.Id, token);
        StanScenyDto stan = new(wydarzenie.UkladSceny, sloty);
        return WynikOperacji<StanScenyDto>.Ok(stan);
    }

    // Numer slotu walidowany jest wobec aktywnego ukladu sceny, a uczestnik musi miec
    // status Oczekuje (czeka w poczekalni).
    public async Task<WynikOperacji<StanScenyDto>> PrzypiszSlotAsync(int numerSlotu, Guid uczestnikId, CancellationToken token = default)
    {
        Wydarzenie? wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
        if (wydarzenie is null)
        {
            return WynikOperacji<StanScenyDto>.Niepowodzenie("Brak aktywnego wydarzenia, sprobuj pozniej.");
        }

        // The slot number is checked against the event's current layout, not a requested one; the
        // error message takes its 1..N range from the same layout.
        if (!RejestrSlotowSceny.CzyNumerSlotuJestPoprawny(wydarzenie.UkladSceny, numerSlotu))
        {
            int liczbaSlotow = RejestrSlotowSceny.PobierzLiczbeSlotow(wydarzenie.UkladSceny);
            return WynikOperacji<StanScenyDto>.Niepowodzenie(
                $"Numer slotu {numerSlotu} jest poza zakresem ukladu {wydarzenie.UkladSceny} (dostepne 1..{liczbaSlotow}).");
        }

        UczestnikOczekujacy? uczestnik = await _repozytoriumPoczekalni.ZnajdzPoIdAsync(uczestnikId, token);
        if (uczestnik is null)
        {
            return WynikOperacji<StanScenyDto>.Niepowodzenie("Nie znaleziono uczestnika o podanym identyfikatorze.");
        }

        // A participant from an older event is rejected even if the id exists in the waiting room.
        if (uczestnik.WydarzenieId != wydarzenie.Id)
        {
            return WynikOperacji<StanScenyDto>.Niepowodzenie("Uczestnik nie nalezy do biezacego wydarzenia.");
        }

        SlotSceny? istniejacySlot = await _repozytoriumSceny.ZnajdzPoNumerzeAsync(wydarzenie.Id, numerSlotu, token);
        // This check runs before the status check, so a repeated assignment of the same person to
        // the same slot is answered before the Oczekuje rule is applied.
        if (istniejacySlot is not null && istniejacySlot.UczestnikOczekujacyId == uczestnikId)
        {
            // Slot jest juz zajety przez tego samego uczestnika -- nie mutujemy encji, idempotentnie
            // zwracamy aktualny stan sceny.
            List<SlotScenyDto> slotyJuzZajete = await _repozytoriumSceny.PobierzZajeteZNickamiAsync(wydarzenie.Id, token);
            return WynikOperacji<StanScenyDto>.Ok(new StanScenyDto(wydarzenie.UkladSceny, slotyJuzZajete));
        }

        if (uczestnik.Status != StatusUczestnikaOczekujacego.Oczekuje)
        {
            return WynikOperacji<StanScenyDto>.Niepowodzenie(
                $"Mozna wpuscic na scene tylko uczestnika ze statusem Oczekuje (aktualny status: {uczestnik.Status}).");
        }

        // Jezeli slot byl zajety przez innego uczestnika, najpierw zwolnij -- nie wymagamy od hosta recznego zwolnienia.
        UczestnikOczekujacy? poprzedniUczestnik = null;
        // Replacing an occupant takes the previous participant off stage and frees the slot in the
        // same save. If that participant cannot be found, the slot is still freed but no
        // permissions are revoked.
        if (istniejacySlot is not null && istniejacySlot.UczestnikOczekujacyId is Guid poprzedniUczestnikId)
        {
            poprzedniUczestnik = await _repozytoriumPoczekalni.ZnajdzPoIdAsync(poprzedniUczestnikId, token);
            poprzedniUczestnik?.ZdejmijZeSceny();
            istniejacySlot.Zwolnij();
        }

        // An existing slot row is reused after being freed; a new row is created and added to the
        // repository only when this number had no row yet.
        SlotSceny slot = istniejacySlot ?? SlotSceny.Utworz(wydarzenie.Id, numerSlotu);

        if (istniejacySlot is null)
        {
            _repozytoriumSceny.Dodaj(slot);
        }

        // The slot assignment and the participant's move onto the stage are saved together, so the
        // slot and the status change in one commit.
        slot.Przypisz(uczestnikId);
        uczestnik.WpuscNaScene();
        await _jednostkaPracy.ZapiszZmianyAsync(token);
        _logger.LogInformation(
            "Uczestnik {UczestnikId} przypisany do slotu {NumerSlotu} wydarzenia {WydarzenieId}.",
            uczestnikId,
            numerSlotu,
            wydarzenie.Id);

        // Only the displaced participant loses permissions here; the newly admitted one gets
        // access later through WydajTokenScenyAsync, which accepts only status NaScenie.
        if (poprzedniUczestnik is not null)
        {
            await _serwisAdministracjiLiveKit.OdbierzUprawnieniaScenyAsync(poprzedniUczestnik.LiveKitIdentity, _nazwaPokojuGlowna, token);
        }

        List<SlotScenyDto> sloty = await _repozytoriumSceny.PobierzZajeteZNickamiAsync(wydarzenie.Id, token);
        StanScenyDto stan = new(wydarzenie.UkladSceny, sloty);
        return WynikOperacji<StanScenyDto>.Ok(stan);
    }

    public async Task<WynikOperacji<StanScenyDto>> ZwolnijSlotAsync(int numerSlotu, CancellationToken token = default)
    {
        Wydarzenie? wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
        if (wydarzenie is null)
        {
            return WynikOperacji<StanScenyDto>.Niepowodzenie("Brak aktywnego wydarzenia, sprobuj pozniej.");
        }

        SlotSceny? istniejacySlot = await _repozytoriumSceny.ZnajdzPoNumerzeAsync(wydarzenie.Id, numerSlotu, token);
        // An unknown slot number, or a slot with no participant, is not an error: nothing is saved
        // and the current state is returned as Ok.
        if (istniejacySlot is not null && istniejacySlot.UczestnikOczekujacyId is Guid uczestnikId)
        {
            UczestnikOczekujacy? uczestnikUsuniety = await ZwolnijSlotWewnetrznieAsync(istniejacySlot, token);
            await _jednostkaPracy.ZapiszZmianyAsync(token);
            _logger.LogInformation(
                "Slot {NumerSlotu} wydarzenia {WydarzenieId} zwolniony (uczestnik {UczestnikId} wraca do poczekalni).",
                numerSlotu,
                wydarzenie.Id,
                uczestnikId);

            if (uczestnikUsuniety is not null)
            {
                await _serwisAdministracjiLiveKit.OdbierzUprawnieniaScenyAsync(uczestnikUsuniety.LiveKitIdentity, _nazwaPokojuGlowna, token);
            }
        }

        List<SlotScenyDto> sloty = await _repozytoriumSceny.PobierzZajeteZNickamiAsync(wydarzenie.Id, token);
        StanScenyDto stan = new(wydarzenie.UkladSceny, sloty);
        return WynikOperacji<StanScenyDto>.Ok(stan);
    }

    // Status uczestnika uwierzytelniony sekretem sesji; koniec mikrofonu podawany tylko
    // uczestnikowi, ktory aktualnie ma mikrofon.
    public async Task<WynikOperacji<StatusUczestnikaDto>> PobierzStatusUczestnikaAsync(Guid uczestnikId, string sekret, CancellationToken token = default)
    {
        // The helper always returns a message together with a null participant, so the
        // null-forgiving operator on the error is backed by that pairing.
        var (uczestnik, blad) = await ZweryfikujSekretAsync(uczestnikId, sekret, token);
        if (uczestnik is null)
        {
            return WynikOperacji<StatusUczestnikaDto>.Niepowodzenie(blad!);
        }

        Wydarzenie? wydarzenie = await _repozytoriumWydarzen.ZnajdzPoIdAsync(uczestnik.WydarzenieId, token);
        // True only when the event exists, has a current microphone holder, and that holder is
        // this participant; if the event lookup returns null, the participant is reported as not
        // having the microphone.
        bool maMikrofon = wydarzenie is { AktywnyMikrofonUczestnikId: { } mikrofon } && mikrofon == uczestnik.Id;
        // The end time of the microphone turn is passed only to the current holder; everyone else
        // receives null.
        StatusUczestnikaDto status = new(uczestnik.Status, maMikrofon, maMikrofon ? wydarzenie!.AktywnyMikrofonKoniecUtc : null);
        return WynikOperacji<StatusUczestnikaDto>.Ok(status);
    }

    // Wystawia token LiveKit gosciowi wpuszczonemu na scene glowna. Tozsamosc tokenu =
    // LiveKitIdentity uczestnika; wymagana weryfikacja sekretu sesji.
    public async Task<WynikOperacji<OdpowiedzTokenuLiveKitDto>> WydajTokenScenyAsync(TokenScenyKomenda komenda, CancellationToken token = default)
    {
        var (uczestnik, blad) = await ZweryfikujSekretAsync(komenda.UczestnikId, komenda.Sekret, token);
        if (uczestnik is null)
        {
            return WynikOperacji<OdpowiedzTokenuLiveKitDto>.Niepowodzenie(blad!);
        }

        // The checks run in this order: secret, then stage status, then server configuration. So a
        // participant who is not on stage is refused even when LiveKit is configured.
        if (uczestnik.Status != StatusUczestnikaOczekujacego.NaScenie)
        {
            _logger.LogInformation(
                "Odmowa tokenu sceny -- uczestnik {UczestnikId} nie jest jeszcze wpuszczony na scene (status: {Status}).",
                uczestnik.Id,
                uczestnik.Status);
            return WynikOperacji<OdpowiedzTokenuLiveKitDto>.Niepowodzenie("Nie zostales jeszcze wpuszczony na scene przez hosta.");
        }

        if (string.IsNullOrWhiteSpace(_urlLiveKit))
        {
            _logger.LogWarning("Token sceny odrzucony -- adres serwera LiveKit nie jest skonfigurowany.");
            return WynikOperacji<OdpowiedzTokenuLiveKitDto>.Niepowodzenie("Usluga LiveKit nie jest jeszcze skonfigurowana na serwerze.");
        }

        // The token identity is the participant's LiveKitIdentity and the display name is the
        // nick. The role is fixed to Akceptujacy, and the room is the main room, the same one
        // later used for revocation.
        string tokenSceny = _serwisTokenowLiveKit.WygenerujToken(
            uczestnik.LiveKitIdentity,
            uczestnik.Nick,
            RolaUzytkownika.Akceptujacy,
            _nazwaPokojuGlowna);

        _logger.LogInformation("Wydano token sceny glownej dla uczestnika {UczestnikId}.", uczestnik.Id);
        return WynikOperacji<OdpowiedzTokenuLiveKitDto>.Ok(new OdpowiedzTokenuLiveKitDto(tokenSceny, _urlLiveKit));
    }

    private async Task<(UczestnikOczekujacy? uczestnik, string? blad)> ZweryfikujSekretAsync(Guid uczestnikId, string sekret, CancellationToken token)
    {
        // A blank secret is rejected before any repository lookup.
        if (string.IsNullOrWhiteSpace(sekret))
        {
            // Every failure returns the same message, so a caller cannot tell an unknown id from a
            // wrong secret.
            return (null, "Nieprawidlowy identyfikator uczestnika lub sekret sesji.");
        }

        UczestnikOczekujacy? uczestnik = await _repozytoriumPoczekalni.ZnajdzPoIdAsync(uczestnikId, token);
        // A participant with no stored secret hash cannot authenticate at all.
        if (uczestnik is null || uczestnik.SekretSesjiHash is null)
        {
            _logger.LogInformation("Weryfikacja sekretu sesji nieudana -- nieznany uczestnik {UczestnikId}.", uczestnikId);
            return (null, "Nieprawidlowy identyfikator uczestnika lub sekret sesji.");
        }

        WynikWeryfikacjiHasla wynik = _uslugaHaszowaniaSekretowSesji.Weryfikuj(uczestnik, uczestnik.SekretSesjiHash, sekret);
        // Only Niepoprawne counts as failure; any other result is treated as a correct secret.
        if (wynik == WynikWeryfikacjiHasla.Niepoprawne)
        {
            _logger.LogInformation("Weryfikacja sekretu sesji nieudana -- bledny sekret dla uczestnika {UczestnikId}.", uczestnikId);
            return (null, "Nieprawidlowy identyfikator uczestnika lub sekret sesji.");
        }

        // Poprawny sekret przy starych parametrach hashera -- rehaszujemy do biezacej wersji.
        if (wynik == WynikWeryfikacjiHasla.PoprawneWymagaRehaszowania)
        {
            // The new hash is saved immediately, so even a read-only call such as
            // PobierzStatusUczestnikaAsync can write to the database here.
            uczestnik.UstawSekretSesji(_uslugaHaszowaniaSekretowSesji.Haszuj(uczestnik, sekret));
            await _jednostkaPracy.ZapiszZmianyAsync(token);
        }

        return (uczestnik, null);
    }

    // Zdejmuje uczestnika ze sceny i zwalnia slot; zwraca uczestnika usunietego ze sceny
    // (do odebrania uprawnien LiveKit).
    private async Task<UczestnikOczekujacy?> ZwolnijSlotWewnetrznieAsync(SlotSceny slot, CancellationToken token)
    {
        // The lookup and ZdejmijZeSceny act only on entities; the caller's ZapiszZmianyAsync
        // persists them.
        UczestnikOczekujacy? uczestnikUsuniety = null;
        if (slot.UczestnikOczekujacyId is Guid uczestnikId)
        {
            uczestnikUsuniety = await _repozytoriumPoczekalni.ZnajdzPoIdAsync(uczestnikId, token);
            uczestnikUsuniety?.ZdejmijZeSceny();
        }

        // The slot is freed even when it was already empty or the participant was not found.
        slot.Zwolnij();
        return uczestnikUsuniety;
    }
}
