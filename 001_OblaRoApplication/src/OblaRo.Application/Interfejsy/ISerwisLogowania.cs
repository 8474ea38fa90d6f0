/*
 * Asynchronous login contract: ZalogujKomenda in, WynikOperacji carrying OdpowiedzLogowaniaDto
 * out.
 */
using OblaRo.Application.DTO;
using OblaRo.Application.Komendy;

namespace OblaRo.Application.Interfejsy;

public interface ISerwisLogowania
{
    Task<WynikOperacji<OdpowiedzLogowaniaDto>> ZalogujAsync(ZalogujKomenda komenda, CancellationToken token = default);
}
