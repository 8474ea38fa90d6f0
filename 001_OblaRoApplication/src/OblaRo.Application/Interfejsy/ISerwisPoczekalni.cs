/*
 * Waiting-room contract: join, list waiting participants, and reject or ban one by id, all
 * asynchronous and wrapped in WynikOperacji.
 */
using OblaRo.Application.DTO;
using OblaRo.Application.Komendy;

namespace OblaRo.Application.Interfejsy;

public interface ISerwisPoczekalni
{
    Task<WynikOperacji<OdpowiedzDolaczeniaDto>> DolaczAsync(DolaczKomenda komenda, CancellationToken token = default);
    Task<WynikOperacji<List<UczestnikOczekujacyDto>>> PobierzOczekujacychAsync(CancellationToken token = default);
    Task<WynikOperacji> OdrzucAsync(Guid uczestnikId, CancellationToken token = default);
    Task<WynikOperacji> ZbanujAsync(Guid uczestnikId, CancellationToken token = default);
    /// <summary>
    /// The only synchronous member here; it takes just the host nick.
    /// </summary>
    WynikOperacji<OdpowiedzTokenuLiveKitDto> WygenerujTokenPodgladuHosta(string nickHosta);
}
