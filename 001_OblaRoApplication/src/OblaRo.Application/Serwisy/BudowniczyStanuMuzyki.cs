/*
 * Builds the music state for an event. The track is fetched only when the event has a track id;
 * otherwise title, artist and URL stay null. Start time, start position, playback state and master
 * volume always come straight from the event.
 */
using OblaRo.Application.DTO;
using OblaRo.Application.Interfejsy;
using OblaRo.Domain.Encje;

namespace OblaRo.Application.Serwisy;

public static class BudowniczyStanuMuzyki
{
    public static async Task<StanMuzykiDto> ZbudujAsync(
        Wydarzenie wydarzenie,
        IRepozytoriumUtworow repozytoriumUtworow,
        CancellationToken token)
    {
        var utwor = wydarzenie.UtworId.HasValue
            ? await repozytoriumUtworow.ZnajdzPoIdAsync(wydarzenie.UtworId.Value, token)
            : null;

        return new StanMuzykiDto(
            wydarzenie.UtworId,
            utwor?.Tytul,
            utwor?.Wykonawca,
            utwor?.Url,
            wydarzenie.CzasStartuUtc,
            wydarzenie.PozycjaStartowaMs,
            wydarzenie.StanOdtwarzania,
            wydarzenie.GlosnoscMaster);
    }
}
