/*
 * Stage contract: layout changes, slot assignment and slot release each return the resulting
 * StanScenyDto, while participant status and stage tokens are separate calls.
 */
using OblaRo.Application.DTO;
using OblaRo.Application.Komendy;
using OblaRo.Domain.Enumy;

namespace OblaRo.Application.Interfejsy;

public interface ISerwisSceny
{
    Task<WynikOperacji<StanScenyDto>> PobierzStanScenyAsync(CancellationToken token = default);
    Task<WynikOperacji<StanScenyDto>> ZmienUkladAsync(UkladSceny nowyUklad, CancellationToken token = default);
    /// <summary>
    /// Slots are addressed by an int number; this contract fixes no valid range.
    /// </summary>
    Task<WynikOperacji<StanScenyDto>> PrzypiszSlotAsync(int numerSlotu, Guid uczestnikId, CancellationToken token = default);
    Task<WynikOperacji<StanScenyDto>> ZwolnijSlotAsync(int numerSlotu, CancellationToken token = default);
    /// <summary>
    /// Needs the participant's secret alongside the id, unlike the slot operations.
    /// </summary>
    Task<WynikOperacji<StatusUczestnikaDto>> PobierzStatusUczestnikaAsync(Guid uczestnikId, string sekret, CancellationToken token = default);

    // Wydaje token LiveKit dla sceny.
    Task<WynikOperacji<OdpowiedzTokenuLiveKitDto>> WydajTokenScenyAsync(TokenScenyKomenda komenda, CancellationToken token = default);
}
