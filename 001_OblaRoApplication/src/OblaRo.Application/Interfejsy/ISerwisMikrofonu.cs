/*
 * Microphone contract whose read, grant and interrupt operations each return a StanMikrofonuDto
 * inside WynikOperacji.
 */
using OblaRo.Application.DTO;

namespace OblaRo.Application.Interfejsy;

public interface ISerwisMikrofonu
{
    Task<WynikOperacji<StanMikrofonuDto>> PobierzStanAsync(CancellationToken token = default);
    Task<WynikOperacji<StanMikrofonuDto>> PrzyznajAsync(Guid uczestnikId, int czasSekundy, string przyznalHostNick, CancellationToken token = default);
    Task<WynikOperacji<StanMikrofonuDto>> PrzerwijAsync(Guid uczestnikId, CancellationToken token = default);
    /// <summary>
    /// Returns a bare nullable DTO rather than WynikOperacji, so null is its empty case.
    /// </summary>
    Task<StanMikrofonuDto?> SprawdzIOdbierzWygasleAsync(CancellationToken token = default);
}
