/*
 * Builds the microphone state for an event. If nobody holds the microphone, every field is null.
 * Otherwise it looks up the holder's nick in the waiting-room repository and their stage place,
 * then pairs them with the event's microphone end time.
 */
using OblaRo.Application.DTO;
using OblaRo.Application.Interfejsy;
using OblaRo.Domain.Encje;

namespace OblaRo.Application.Serwisy;

public static class BudowniczyStanuMikrofonu
{
    public static async Task<StanMikrofonuDto> ZbudujAsync(
        Wydarzenie wydarzenie,
        IRepozytoriumPoczekalni repozytoriumPoczekalni,
        IRepozytoriumSceny repozytoriumSceny,
        CancellationToken token)
    {
        if (!wydarzenie.AktywnyMikrofonUczestnikId.HasValue)
        {
            return new StanMikrofonuDto(null, null, null);
        }

        var uczestnikId = wydarzenie.AktywnyMikrofonUczestnikId.Value;
        var uczestnik = await repozytoriumPoczekalni.ZnajdzPoIdAsync(uczestnikId, token);
        var miejsce = await repozytoriumSceny.ZnajdzPoUczestnikuAsync(wydarzenie.Id, uczestnikId, token);

        // Either lookup may return null, which leaves the slot or nick null while the end time is
        // still filled.
        return new StanMikrofonuDto(
            miejsce?.NumerSlotu,
            uczestnik?.Nick,
            wydarzenie.AktywnyMikrofonKoniecUtc);
    }
}
