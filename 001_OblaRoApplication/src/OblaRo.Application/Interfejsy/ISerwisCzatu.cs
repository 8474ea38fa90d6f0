/*
 * Declares the chat contract: joining, sending, reading history in two shapes, deleting a message
 * and muting, unmuting or banning a participant by id. Each member is asynchronous, takes an
 * optional CancellationToken and reports its outcome through WynikOperacji.
 */
using OblaRo.Application.DTO;
using OblaRo.Application.Komendy;

namespace OblaRo.Application.Interfejsy;

public interface ISerwisCzatu
{
    Task<WynikOperacji<OdpowiedzDolaczeniaDoCzatuDto>> DolaczAsync(DolaczDoCzatuKomenda komenda, CancellationToken token = default);
    Task<WynikOperacji<WiadomoscCzatuHostaDto>> WyslijWiadomoscAsync(WyslijWiadomoscKomenda komenda, CancellationToken token = default);
    /// <summary>
    /// Only the token is passed, so any filtering or paging is left to the implementation.
    /// </summary>
    Task<WynikOperacji<List<WiadomoscCzatuDto>>> PobierzHistorieAsync(CancellationToken token = default);
    Task<WynikOperacji<List<WiadomoscCzatuHostaDto>>> PobierzHistorieDlaHostaAsync(CancellationToken token = default);
    Task<WynikOperacji> UsunWiadomoscAsync(Guid wiadomoscId, CancellationToken token = default);
    Task<WynikOperacji> WyciszAsync(Guid uczestnikCzatuId, CancellationToken token = default);
    Task<WynikOperacji> OdciszAsync(Guid uczestnikCzatuId, CancellationToken token = default);
    Task<WynikOperacji> ZbanujAsync(Guid uczestnikCzatuId, CancellationToken token = default);
}
