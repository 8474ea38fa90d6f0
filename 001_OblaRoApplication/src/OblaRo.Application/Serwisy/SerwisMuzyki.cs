/*
 * Manages a track library, the event's playlist and the playback state of the event returned by
 * PobierzOstatnieAsync, which all listeners share. Library operations need no event. Playlist and
 * playback operations load that event first, validate, change a repository or the entity, persist
 * through ZapiszZmianyAsync, and report problems as Niepowodzenie results rather than exceptions.
 * Playlist changes reply with the playlist rebuilt by ZbudujPlaylisteDtoAsync, while playback
 * changes reply with state from BudowniczyStanuMuzyki. Next and previous share
 * PrzejdzWKolejceAsync, which finds the current entry by playlist entry id and falls back to the
 * track id.
 */
using Microsoft.Extensions.Logging;
using OblaRo.Application.DTO;
using OblaRo.Application.Interfejsy;
using OblaRo.Application.Komendy;
using OblaRo.Domain.Encje;
using OblaRo.Domain.Enumy;
using OblaRo.Domain.Wyjatki;

namespace OblaRo.Application.Serwisy
{
    /// <summary>
    /// Implementacja biblioteki utworow, playlisty wydarzenia oraz sterowania odtwarzaniem.  W v1 odtwarzanie
    /// jest zunifikowane per wydarzenie -- host steruje, cala widownia slyszy to samo. Do identyfikacji wydarzenia uzywane jest
    /// MVP-owe uproszczenie "ostatnie wydarzenie" (tak samo jak w <see cref="SerwisPoczekalni"/>).
    /// </summary>
    public sealed class SerwisMuzyki : ISerwisMuzyki
    {
        /// <summary>
        /// Failure message shared by every operation that needs an event and finds none; the
        /// read-only playlist and state queries return empty results instead.
        /// </summary>
        private const string BladBrakWydarzenia = "Brak aktywnego wydarzenia, sprobuj pozniej.";

        private readonly IRepozytoriumWydarzen _repozytoriumWydarzen;
        private readonly IRepozytoriumUtworow _repozytoriumUtworow;
        private readonly IRepozytoriumPlaylisty _repozytoriumPlaylisty;
        /// <summary>
        /// Changes staged on repositories or entities are persisted only by ZapiszZmianyAsync, so
        /// every mutating path calls it before building its reply.
        /// </summary>
        private readonly IJednostkaPracy _jednostkaPracy;
        private readonly ILogger<SerwisMuzyki> _logger;

        public SerwisMuzyki(
            IRepozytoriumWydarzen repozytoriumWydarzen,
            IRepozytoriumUtworow repozytoriumUtworow,
            IRepozytoriumPlaylisty repozytoriumPlaylisty,
            IJednostkaPracy jednostkaPracy,
            ILogger<SerwisMuzyki> logger)
        {
            _repozytoriumWydarzen = repozytoriumWydarzen;
            _repozytoriumUtworow = repozytoriumUtworow;
            _repozytoriumPlaylisty = repozytoriumPlaylisty;
            _jednostkaPracy = jednostkaPracy;
            _logger = logger;
        }

        /// <inheritdoc />
        public async Task<WynikOperacji<UtworDto>> DodajUtworAsync(DodajUtworKomenda komenda, CancellationToken token = default)
        {
            // Cheap input checks run before Utwor.Utworz, so common mistakes return a readable
            // failure without reaching the domain.
            if (string.IsNullOrWhiteSpace(komenda.Tytul))
            {
                return WynikOperacji<UtworDto>.Niepowodzenie("Tytul utworu jest wymagany.");
            }

            if (string.IsNullOrWhiteSpace(komenda.Url) || !Uri.TryCreate(komenda.Url, UriKind.Absolute, out _))
            {
                return WynikOperacji<UtworDto>.Niepowodzenie("Url utworu musi byc poprawnym, pelnym adresem.");
            }

            // Zero and negative durations are rejected here; the value is in milliseconds.
            if (komenda.CzasTrwaniaMs <= 0)
            {
                return WynikOperacji<UtworDto>.Niepowodzenie("Czas trwania utworu musi byc dodatni.");
            }

            Utwor utwor;
            // The factory may still raise WyjatekDomenowy for its own rules, and its message is
            // returned as a failure.
            try
            {
                utwor = Utwor.Utworz(komenda.Tytul, komenda.Wykonawca, komenda.Url, komenda.CzasTrwaniaMs);
            }
            catch (WyjatekDomenowy wyjatek)
            {
                return WynikOperacji<UtworDto>.Niepowodzenie(wyjatek.Message);
            }

            // Dodaj only stages the track; it is stored by the following save.
            _repozytoriumUtworow.Dodaj(utwor);
            await _jednostkaPracy.ZapiszZmianyAsync(token);

            _logger.LogInformation("Dodano utwor {UtworId} ({Tytul}) do biblioteki.", utwor.Id, utwor.Tytul);

            return WynikOperacji<UtworDto>.Ok(MapujUtwor(utwor));
        }

        /// <inheritdoc />
        public async Task<WynikOperacji<List<UtworDto>>> PobierzUtworyAsync(CancellationToken token = default)
        {
            // Returns the whole library, mapped in the order the repository gives it.
            List<Utwor> utwory = await _repozytoriumUtworow.PobierzWszystkieAsync(token);
            return WynikOperacji<List<UtworDto>>.Ok(utwory.Select(MapujUtwor).ToList());
        }

        /// <inheritdoc />
        public async Task<WynikOperacji<List<PozycjaPlaylistyDto>>> DodajDoPlaylistyAsync(Guid utworId, CancellationToken token = default)
        {
            Wydarzenie? wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
            if (wydarzenie is null)
            {
                return WynikOperacji<List<PozycjaPlaylistyDto>>.Niepowodzenie(BladBrakWydarzenia);
            }

            // The track must exist before an entry pointing at it is created. There is no
            // duplicate check, so adding the same track twice gives two separate entries.
            if (await _repozytoriumUtworow.ZnajdzPoIdAsync(utworId, token) is null)
            {
                return WynikOperacji<List<PozycjaPlaylistyDto>>.Niepowodzenie("Nie znaleziono utworu o podanym identyfikatorze.");
            }

            List<PozycjaPlaylisty> obecna = await _repozytoriumPlaylisty.PobierzUporzadkowanaDlaWydarzeniaAsync(wydarzenie.Id, token);
            // The new entry takes the last order value plus one, relying on the list being sorted.
            // Orders 0, 1, 5 give 6, and an empty list gives 0. Gaps left by removals are never
            // closed.
            int nastepnaKolejnosc = obecna.Count == 0 ? 0 : obecna[^1].Kolejnosc + 1;

            var pozycja = PozycjaPlaylisty.Utworz(wydarzenie.Id, utworId, nastepnaKolejnosc);
            _repozytoriumPlaylisty.Dodaj(pozycja);
            await _jednostkaPracy.ZapiszZmianyAsync(token);

            _logger.LogInformation(
                "Dodano utwor {UtworId} na koniec playlisty wydarzenia {WydarzenieId} (kolejnosc {Kolejnosc}).",
                utworId, wydarzenie.Id, nastepnaKolejnosc);

            // Replies with the full playlist reloaded after the save, not just the new entry.
            return await ZbudujPlaylisteDtoAsync(wydarzenie, token);
        }

        /// <inheritdoc />
        public async Task<WynikOperacji<List<PozycjaPlaylistyDto>>> UsunZPlaylistyAsync(Guid pozycjaId, CancellationToken token = default)
        {
            Wydarzenie? wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
            if (wydarzenie is null)
            {
                return WynikOperacji<List<PozycjaPlaylistyDto>>.Niepowodzenie(BladBrakWydarzenia);
            }

            PozycjaPlaylisty? pozycja = await _repozytoriumPlaylisty.ZnajdzPoIdAsync(pozycjaId, token);
            // Removes the entry only if it belongs to the current event. An unknown id or another
            // event's entry changes nothing, and the call still succeeds with the current
            // playlist.
            if (pozycja is not null && pozycja.WydarzenieId == wydarzenie.Id)
            {
                _repozytoriumPlaylisty.Usun(pozycja);
                await _jednostkaPracy.ZapiszZmianyAsync(token);

                _logger.LogInformation("Usunieto pozycje {PozycjaId} z playlisty wydarzenia {WydarzenieId}.", pozycjaId, wydarzenie.Id);
            }

            return await ZbudujPlaylisteDtoAsync(wydarzenie, token);
        }

        /// <inheritdoc />
        public async Task<WynikOperacji<List<PozycjaPlaylistyDto>>> PobierzPlaylisteAsync(CancellationToken token = default)
        {
            Wydarzenie? wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
            if (wydarzenie is null)
            {
                // With no event this query returns an empty list as success, unlike the mutating
                // operations.
                return WynikOperacji<List<PozycjaPlaylistyDto>>.Ok(new List<PozycjaPlaylistyDto>());
            }

            return await ZbudujPlaylisteDtoAsync(wydarzenie, token);
        }

        /// <inheritdoc />
        /// <remarks>Bez wydarzenia zwracany jest pusty stan z domyslnymi wartosciami, bez zapisu do bazy.</remarks>
        public async Task<WynikOperacji<StanMuzykiDto>> PobierzStanAsync(CancellationToken token = default)
        {
            Wydarzenie? wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
            if (wydarzenie is null)
            {
                // Default state with no event: no track, stopped, zero position and volume 0.9.
                // Nothing is saved.
                return WynikOperacji<StanMuzykiDto>.Ok(new StanMuzykiDto(null, null, null, null, null, 0, StanOdtwarzania.Zatrzymany, 0.9f));
            }

            return WynikOperacji<StanMuzykiDto>.Ok(await BudowniczyStanuMuzyki.ZbudujAsync(wydarzenie, _repozytoriumUtworow, token));
        }

        /// <inheritdoc />
        /// <remarks>Trzy tryby: z <paramref name="utworId"/> -- od razu odtwarza podany utwor od poczatku (musi istniec); bez niego
        /// w stanie <see cref="StanOdtwarzania.Wstrzymany"/> -- wznowienie od miejsca zatrzymania; bez niego podczas odtwarzania -- stan bez zmian;
        /// w pozostalych stanach -- blad walidacji (nie ma czego odtworzyc).</remarks>
        public async Task<WynikOperacji<StanMuzykiDto>> OdtworzAsync(Guid? utworId = null, CancellationToken token = default)
        {
            Wydarzenie? wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
            if (wydarzenie is null)
            {
                return WynikOperacji<StanMuzykiDto>.Niepowodzenie(BladBrakWydarzenia);
            }

            // An explicit track takes priority over the current state and must exist in the
            // library.
            if (utworId is { } podanyUtworId)
            {
                if (await _repozytoriumUtworow.ZnajdzPoIdAsync(podanyUtworId, token) is null)
                {
                    return WynikOperacji<StanMuzykiDto>.Niepowodzenie("Nie znaleziono utworu o podanym identyfikatorze.");
                }

                // Starts at position 0 with no playlist entry id passed, so it does not tie
                // playback to a particular playlist entry.
                wydarzenie.OdtworzOd(podanyUtworId, 0);
                _logger.LogInformation("Wydarzenie {WydarzenieId} przelaczylo odtwarzanie na utwor {UtworId}.", wydarzenie.Id, podanyUtworId);
            }
            else if (wydarzenie.StanOdtwarzania == StanOdtwarzania.Wstrzymany)
            {
                // Resumes a paused event from where it stopped.
                wydarzenie.Wznow();
                _logger.LogInformation("Wydarzenie {WydarzenieId} wznowilo odtwarzanie od pozycji {PozycjaMs}ms.", wydarzenie.Id, wydarzenie.PozycjaStartowaMs);
            }
            else if (wydarzenie.StanOdtwarzania != StanOdtwarzania.Odtwarza)
            {
                // Reached when no track is given and the event is neither paused nor playing, for
                // example stopped.
                return WynikOperacji<StanMuzykiDto>.Niepowodzenie("Brak utworu do odtworzenia -- podaj utworId albo najpierw dodaj utwor do playlisty.");
            }

            // When already playing and no track is given, this save has nothing changed and the
            // current state is returned.
            await _jednostkaPracy.ZapiszZmianyAsync(token);

            return WynikOperacji<StanMuzykiDto>.Ok(await BudowniczyStanuMuzyki.ZbudujAsync(wydarzenie, _repozytoriumUtworow, token));
        }

        /// <inheritdoc />
        public async Task<WynikOperacji<StanMuzykiDto>> WstrzymajAsync(CancellationToken token = default)
        {
            Wydarzenie? wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
            if (wydarzenie is null)
            {
                return WynikOperacji<StanMuzykiDto>.Niepowodzenie(BladBrakWydarzenia);
            }

            // No state check here; how pausing behaves in a state other than playing is left to
            // Wydarzenie.
            wydarzenie.Wstrzymaj();
            await _jednostkaPracy.ZapiszZmianyAsync(token);

            // The logged position is PozycjaStartowaMs as set by the pause.
            _logger.LogInformation("Wydarzenie {WydarzenieId} wstrzymalo odtwarzanie na pozycji {PozycjaMs}ms.", wydarzenie.Id, wydarzenie.PozycjaStartowaMs);

            return WynikOperacji<StanMuzykiDto>.Ok(await BudowniczyStanuMuzyki.ZbudujAsync(wydarzenie, _repozytoriumUtworow, token));
        }

        /// <inheritdoc />
        public Task<WynikOperacji<StanMuzykiDto>> NastepnyAsync(CancellationToken token = default)
            => PrzejdzWKolejceAsync(krok: 1, token);

        /// <inheritdoc />
        public Task<WynikOperacji<StanMuzykiDto>> PoprzedniAsync(CancellationToken token = default)
            => PrzejdzWKolejceAsync(krok: -1, token);

        /// <inheritdoc />
        public async Task<WynikOperacji<StanMuzykiDto>> UstawGlosnoscAsync(float wartosc, CancellationToken token = default)
        {
            // The range is checked before the event is loaded; both 0 and 1 are valid.
            if (wartosc < 0f || wartosc > 1f)
            {
                return WynikOperacji<StanMuzykiDto>.Niepowodzenie($"Glosnosc musi byc w zakresie 0.0-1.0 (podano {wartosc}).");
            }

            Wydarzenie? wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
            if (wydarzenie is null)
            {
                return WynikOperacji<StanMuzykiDto>.Niepowodzenie(BladBrakWydarzenia);
            }

            wydarzenie.UstawGlosnosc(wartosc);
            await _jednostkaPracy.ZapiszZmianyAsync(token);

            return WynikOperacji<StanMuzykiDto>.Ok(await BudowniczyStanuMuzyki.ZbudujAsync(wydarzenie, _repozytoriumUtworow, token));
        }

        /// <summary>
        /// Moves through the event's playlist by krok, which is +1 for next and -1 for previous.
        /// </summary>
        private async Task<WynikOperacji<StanMuzykiDto>> PrzejdzWKolejceAsync(int krok, CancellationToken token)
        {
            Wydarzenie? wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
            if (wydarzenie is null)
            {
                return WynikOperacji<StanMuzykiDto>.Niepowodzenie(BladBrakWydarzenia);
            }

            List<PozycjaPlaylisty> playlista = await _repozytoriumPlaylisty.PobierzUporzadkowanaDlaWydarzeniaAsync(wydarzenie.Id, token);
            if (playlista.Count == 0)
            {
                return WynikOperacji<StanMuzykiDto>.Niepowodzenie("Playlista jest pusta.");
            }

            // With no current track the index is -1. Otherwise the stored playlist entry id is
            // looked up first. If it is not found, for example because playback started from a
            // bare track id or the entry was removed, the first entry with the same track id is
            // used, and -1 if none has it.
            int indeksBiezacego = wydarzenie.UtworId is { } biezacyUtworId
                ? playlista.FindIndex(p => p.Id == wydarzenie.PozycjaPlaylistyId) is var indeksPozycji and >= 0
                    ? indeksPozycji
                    : playlista.FindIndex(p => p.UtworId == biezacyUtworId)
                : -1;

            // An unknown position starts the queue from its first entry in either direction.
            if (indeksBiezacego == -1)
            {
                // Brak biezacego utworu w kolejce -- zaczynamy od pierwszej pozycji zamiast zwracac blad.
                wydarzenie.OdtworzOd(playlista[0].UtworId, 0, playlista[0].Id);
            }
            else if (indeksBiezacego + krok is var nowyIndeks and >= 0 && nowyIndeks < playlista.Count)
            {
                // With three entries and the current one at index 1, +1 moves to index 2 and -1 to
                // index 0. The entry id is passed so that later moves locate it exactly.
                wydarzenie.OdtworzOd(playlista[nowyIndeks].UtworId, 0, playlista[nowyIndeks].Id);
            }
            else
            {
                // Wyjscie poza kolejke (za ostatnia pozycje albo przed pierwsza) zatrzymuje odtwarzanie.
                wydarzenie.Zatrzymaj();
            }

            // Saves whichever of the three branches ran: start, move or stop.
            await _jednostkaPracy.ZapiszZmianyAsync(token);

            _logger.LogInformation(
                "Wydarzenie {WydarzenieId} przeszlo w kolejce (krok {Krok}) -- biezacy utwor: {UtworId}.",
                wydarzenie.Id, krok, wydarzenie.UtworId);

            // Replies with the state after the move, including a stopped state when the queue ran
            // out.
            return WynikOperacji<StanMuzykiDto>.Ok(await BudowniczyStanuMuzyki.ZbudujAsync(wydarzenie, _repozytoriumUtworow, token));
        }

        /// <summary>Pomija pozycje, ktorych utwor zniknal z biblioteki, zeby pojedyncza wadliwa pozycja nie wywalila calego podgladu playlisty.</summary>
        private async Task<WynikOperacji<List<PozycjaPlaylistyDto>>> ZbudujPlaylisteDtoAsync(Wydarzenie wydarzenie, CancellationToken token)
        {
            // Loads entries in order and resolves each track separately, so one lookup runs per
            // entry.
            List<PozycjaPlaylisty> pozycje = await _repozytoriumPlaylisty.PobierzUporzadkowanaDlaWydarzeniaAsync(wydarzenie.Id, token);

            var dto = new List<PozycjaPlaylistyDto>(pozycje.Count);
            foreach (PozycjaPlaylisty pozycja in pozycje)
            {
                Utwor? utwor = await _repozytoriumUtworow.ZnajdzPoIdAsync(pozycja.UtworId, token);
                if (utwor is null)
                {
                    _logger.LogWarning("Pozycja playlisty {PozycjaId} wskazuje na nieistniejacy utwor {UtworId} -- pomijam w odpowiedzi.", pozycja.Id, pozycja.UtworId);
                    continue;
                }

                // The stored entry id decides which entry is current. Without one, every entry
                // holding the current track is marked, so a track queued twice shows as playing in
                // both places.
                bool czyAktualnieGrana = wydarzenie.PozycjaPlaylistyId is { } biezacaPozycjaId
                    ? biezacaPozycjaId == pozycja.Id
                    : wydarzenie.UtworId is { } biezacyUtworId && biezacyUtworId == pozycja.UtworId;

                // Kolejnosc is passed as stored, so gaps such as 0, 1, 5 remain visible to
                // clients.
                dto.Add(new PozycjaPlaylistyDto(pozycja.Id, pozycja.Kolejnosc, MapujUtwor(utwor), czyAktualnieGrana));
            }

            return WynikOperacji<List<PozycjaPlaylistyDto>>.Ok(dto);
        }

        /// <summary>
        /// Flat copy of the track's fields into the DTO, shared by the library and playlist
        /// replies.
        /// </summary>
        private static UtworDto MapujUtwor(Utwor utwor)
            => new(utwor.Id, utwor.Tytul, utwor.Wykonawca, utwor.Url, utwor.CzasTrwaniaMs);
    }
}
