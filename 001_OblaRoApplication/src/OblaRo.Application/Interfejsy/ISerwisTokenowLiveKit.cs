/*
 * Builds a LiveKit token string from identity, display name, role and room.
 */
using OblaRo.Domain.Enumy;

namespace OblaRo.Application.Interfejsy;

public interface ISerwisTokenowLiveKit
{
    string WygenerujToken(string identity, string nazwaWyswietlana, RolaUzytkownika rola, string nazwaPokoju);
}
