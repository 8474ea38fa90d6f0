/*
 * Assembles the public status of the most recent event: whether it is live, its name, stage
 * layout, occupied slots with nicks, music state and microphone state. When there is no event, it
 * returns a fixed empty status instead. Building the music and microphone parts is handed to
 * BudowniczyStanuMuzyki and BudowniczyStanuMikrofonu, which get the repositories they need from
 * this service.
 */
using OblaRo.Application.DTO;
using OblaRo.Application.Interfejsy;
using OblaRo.Domain.Encje;
using OblaRo.Domain.Enumy;

namespace OblaRo.Application.Serwisy;

public class SerwisWydarzen : ISerwisWydarzen
{
    private readonly IRepozytoriumWydarzen _repozytorium;
    private readonly IRepozytoriumSceny _repozytoriumSceny;
    private readonly IRepozytoriumUtworow _repozytoriumUtworow;
    private readonly IRepozytoriumPoczekalni _repozytoriumPoczekalni;

    public SerwisWydarzen(
        IRepozytoriumWydarzen repozytorium,
        IRepozytoriumSceny repozytoriumSceny,
        IRepozytoriumUtworow repozytoriumUtworow,
        IRepozytoriumPoczekalni repozytoriumPoczekalni)
    {
        _repozytorium = repozytorium;
        _repozytoriumSceny = repozytoriumSceny;
        _repozytoriumUtworow = repozytoriumUtworow;
        _repozytoriumPoczekalni = repozytoriumPoczekalni;
    }

    // Metoda bierze ostatnie wydarzenie (a nie aktywne): stan jest zwracany takze po przejsciu
    // wydarzenia na Offline.
    public async Task<StatusWydarzeniaDto> PobierzBiezacyStatusAsync(CancellationToken token = default)
    {
        Wydarzenie? wydarzenie = await _repozytorium.PobierzOstatnieAsync(token);
        if (wydarzenie is null)
        {
            // With no event, the result is not live, has no name, uses the Slot1 layout and no
            // slots, the same empty stage that SerwisSceny returns. The music part is built from
            // nulls, a zero, the Zatrzymany state and 0.9f.
            StanMuzykiDto pusta = new(null, null, null, null, null, 0, StanOdtwarzania.Zatrzymany, 0.9f);
            StanMikrofonuDto pustyMikrofon = new(null, null, null);
            return new StatusWydarzeniaDto(false, null, UkladSceny.Slot1, new List<SlotScenyDto>(), pusta, pustyMikrofon);
        }

        List<SlotScenyDto> sloty = await _repozytoriumSceny.PobierzZajeteZNickamiAsync(wydarzenie.Id, token);

        StanMuzykiDto muzyka = await BudowniczyStanuMuzyki.ZbudujAsync(wydarzenie, _repozytoriumUtworow, token);

        StanMikrofonuDto mikrofon = await BudowniczyStanuMikrofonu.ZbudujAsync(
            wydarzenie,
            _repozytoriumPoczekalni,
            _repozytoriumSceny,
            token);

        return new StatusWydarzeniaDto(
            wydarzenie.Status == StatusWydarzenia.Live,
            wydarzenie.Nazwa,
            wydarzenie.UkladSceny,
            sloty,
            muzyka,
            mikrofon);
    }
}
