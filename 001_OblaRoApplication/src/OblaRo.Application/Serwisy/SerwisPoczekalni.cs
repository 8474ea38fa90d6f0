/*
 * Runs the waiting room for the event returned by PobierzOstatnieAsync. Joining builds a waiting
 * participant, stores a hash of a newly generated session secret, saves, and returns the plain
 * secret with the LiveKit URL and a guest-role token for the waiting room. The host side lists
 * waiting participants, rejects or bans them by id, and gets a host-role token for the same room.
 * The LiveKit URL and room name arrive as plain constructor strings, and an empty URL blocks both
 * joining and host tokens.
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
    /// Implementacja poczekalni.  Do identyfikacji wydarzenia — patrz komentarz przy
    /// <see cref="IRepozytoriumWydarzen.PobierzOstatnieAsync"/> (uproszczenie MVP "jedno wydarzenie").
    /// </summary>
    public sealed class SerwisPoczekalni : ISerwisPoczekalni
    {
        private readonly IRepozytoriumWydarzen _repozytoriumWydarzen;
        private readonly IRepozytoriumPoczekalni _repozytoriumPoczekalni;
        private readonly ISerwisTokenowLiveKit _serwisTokenowLiveKit;
        private readonly IUslugaHaszowaniaSekretowSesji _uslugaHaszowaniaSekretowSesji;
        private readonly IJednostkaPracy _jednostkaPracy;
        /// <summary>
        /// Checked only when used, not in the constructor, so the service can be built without
        /// LiveKit configured.
        /// </summary>
        private readonly string _urlLiveKit;
        private readonly string _nazwaPokojuPoczekalnia;
        private readonly ILogger<SerwisPoczekalni> _logger;

        public SerwisPoczekalni(
            IRepozytoriumWydarzen repozytoriumWydarzen,
            IRepozytoriumPoczekalni repozytoriumPoczekalni,
            ISerwisTokenowLiveKit serwisTokenowLiveKit,
            IUslugaHaszowaniaSekretowSesji uslugaHaszowaniaSekretowSesji,
            IJednostkaPracy jednostkaPracy,
            string urlLiveKit,
            string nazwaPokojuPoczekalnia,
            ILogger<SerwisPoczekalni> logger)
        {
            _repozytoriumWydarzen = repozytoriumWydarzen;
            _repozytoriumPoczekalni = repozytoriumPoczekalni;
            _serwisTokenowLiveKit = serwisTokenowLiveKit;
            _uslugaHaszowaniaSekretowSesji = uslugaHaszowaniaSekretowSesji;
            _jednostkaPracy = jednostkaPracy;
            _urlLiveKit = urlLiveKit;
            _nazwaPokojuPoczekalnia = nazwaPokojuPoczekalnia;
            _logger = logger;
        }

        /// <inheritdoc />
        public async Task<WynikOperacji<OdpowiedzDolaczeniaDto>> DolaczAsync(DolaczKomenda komenda, CancellationToken token = default)
        {
            // Wydarzenie do dolaczenia — w MVP "aktualnie aktywne" rozumiane jako najswiezej utworzone.
            Wydarzenie? wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
            // No event means nothing to join; this is logged and returned as a failure.
            if (wydarzenie is null)
            {
                _logger.LogInformation("Proba dolaczenia do poczekalni bez zadnego wydarzenia w bazie.");
                return WynikOperacji<OdpowiedzDolaczeniaDto>.Niepowodzenie("Brak aktywnego wydarzenia, sprobuj pozniej.");
            }

            UczestnikOczekujacy uczestnik;
            try
            {
                // UczestnikOczekujacy.Dolacz applies the domain rules for the nick, and any
                // WyjatekDomenowy becomes a failure message.
                uczestnik = UczestnikOczekujacy.Dolacz(wydarzenie.Id, komenda.Nick);
            }
            catch (WyjatekDomenowy wyjatek)
            {
                return WynikOperacji<OdpowiedzDolaczeniaDto>.Niepowodzenie(wyjatek.Message);
            }

            // Checked after the participant is built but before anything is staged, so a missing
            // configuration leaves no stored participant.
            if (string.IsNullOrWhiteSpace(_urlLiveKit))
            {
                _logger.LogWarning("Dolaczenie odrzucone -- adres serwera LiveKit nie jest skonfigurowany.");
                return WynikOperacji<OdpowiedzDolaczeniaDto>.Niepowodzenie("Usluga LiveKit nie jest jeszcze skonfigurowana na serwerze.");
            }

            // Sekret sesji: jawna wartosc trafia tylko do uczestnika, w bazie zapisywany jest jej skrot.
            string sekretJawny = _uslugaHaszowaniaSekretowSesji.WygenerujSekret();
            // Haszuj receives the participant together with the secret. The hash is set on the
            // entity before Dodaj, so the saved record already carries it.
            uczestnik.UstawSekretSesji(_uslugaHaszowaniaSekretowSesji.Haszuj(uczestnik, sekretJawny));

            _repozytoriumPoczekalni.Dodaj(uczestnik);
            // The participant is saved before the LiveKit token is generated.
            await _jednostkaPracy.ZapiszZmianyAsync(token);

            // Token podgladu poczekalni w roli goscia, wydawany kazdemu dolaczajacemu uczestnikowi.
            string tokenPodgladu = _serwisTokenowLiveKit.WygenerujToken(
                identity: uczestnik.LiveKitIdentity,
                nazwaWyswietlana: uczestnik.Nick,
                rola: RolaUzytkownika.Gosc,
                nazwaPokoju: _nazwaPokojuPoczekalnia);

            _logger.LogInformation("Uczestnik {UczestnikId} dolaczyl do poczekalni wydarzenia {WydarzenieId}.", uczestnik.Id, wydarzenie.Id);

            // This reply is the only place the plain secret leaves the service.
            return WynikOperacji<OdpowiedzDolaczeniaDto>.Ok(new OdpowiedzDolaczeniaDto(uczestnik.Id, sekretJawny, _urlLiveKit, tokenPodgladu));
        }

        /// <inheritdoc />
        public async Task<WynikOperacji<List<UczestnikOczekujacyDto>>> PobierzOczekujacychAsync(CancellationToken token = default)
        {
            Wydarzenie? wydarzenie = await _repozytoriumWydarzen.PobierzOstatnieAsync(token);
            if (wydarzenie is null)
            {
                // With no event the list is empty and the call succeeds.
                return WynikOperacji<List<UczestnikOczekujacyDto>>.Ok(new List<UczestnikOczekujacyDto>());
            }

            // Which participants are returned is decided by the repository; each is mapped with
            // its status and join time.
            List<UczestnikOczekujacy> uczestnicy = await _repozytoriumPoczekalni.PobierzOczekujacychDlaWydarzeniaAsync(wydarzenie.Id, token);

            return WynikOperacji<List<UczestnikOczekujacyDto>>.Ok(
                uczestnicy.Select(u => new UczestnikOczekujacyDto(u.Id, u.Nick, u.LiveKitIdentity, u.DolaczylUtc, u.Status)).ToList());
        }

        /// <inheritdoc />
        public async Task<WynikOperacji> OdrzucAsync(Guid uczestnikId, CancellationToken token = default)
        {
            // The participant is found by id alone, without checking that it belongs to the latest
            // event.
            UczestnikOczekujacy? uczestnik = await _repozytoriumPoczekalni.ZnajdzPoIdAsync(uczestnikId, token);
            if (uczestnik is null)
            {
                return WynikOperacji.Niepowodzenie("Nie znaleziono uczestnika o podanym identyfikatorze.");
            }

            // What rejection allows in the participant's current status is decided by the entity;
            // the service only saves.
            uczestnik.Odrzuc();
            await _jednostkaPracy.ZapiszZmianyAsync(token);

            return WynikOperacji.Ok();
        }

        /// <inheritdoc />
        public async Task<WynikOperacji> ZbanujAsync(Guid uczestnikId, CancellationToken token = default)
        {
            UczestnikOczekujacy? uczestnik = await _repozytoriumPoczekalni.ZnajdzPoIdAsync(uczestnikId, token);
            if (uczestnik is null)
            {
                return WynikOperacji.Niepowodzenie("Nie znaleziono uczestnika o podanym identyfikatorze.");
            }

            // Banning follows the same lookup-then-save path as rejection, with the rules left to
            // the entity.
            uczestnik.Zbanuj();
            await _jednostkaPracy.ZapiszZmianyAsync(token);

            return WynikOperacji.Ok();
        }

        /// <inheritdoc />
        public WynikOperacji<OdpowiedzTokenuLiveKitDto> WygenerujTokenPodgladuHosta(string nickHosta)
        {
            // Synchronous: it needs no database, only the configured URL.
            if (string.IsNullOrWhiteSpace(_urlLiveKit))
            {
                _logger.LogWarning("Token podgladu hosta odrzucony -- adres serwera LiveKit nie jest skonfigurowany.");
                return WynikOperacji<OdpowiedzTokenuLiveKitDto>.Niepowodzenie("Usluga LiveKit nie jest jeszcze skonfigurowana na serwerze.");
            }

            // The host nick serves as both the LiveKit identity and the display name, with the
            // Host role in the same waiting room guests join.
            string token = _serwisTokenowLiveKit.WygenerujToken(
                identity: nickHosta,
                nazwaWyswietlana: nickHosta,
                rola: RolaUzytkownika.Host,
                nazwaPokoju: _nazwaPokojuPoczekalnia);

            return WynikOperacji<OdpowiedzTokenuLiveKitDto>.Ok(new OdpowiedzTokenuLiveKitDto(token, _urlLiveKit));
        }
    }
}
