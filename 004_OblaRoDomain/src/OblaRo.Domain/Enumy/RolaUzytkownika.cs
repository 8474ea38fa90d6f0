/*
 * User roles; viewer LiveKit access is requested with Sluchajacy.
 */
namespace OblaRo.Domain.Enumy;

public enum RolaUzytkownika
{
    Host,
    Gosc,
    Akceptujacy,
    Sluchajacy,
    Uczen
}
