/*
 * Turns a LiveKit token query into a WynikOperacji-wrapped token response, synchronously.
 */
using OblaRo.Application.DTO;
using OblaRo.Application.Zapytania;

namespace OblaRo.Application.Interfejsy;

public interface ISerwisDostepuLiveKit
{
    WynikOperacji<OdpowiedzTokenuLiveKitDto> WygenerujDostep(WygenerujTokenLiveKitZapytanie zapytanie);
}
