/*
 * Immutable record bundling a Token, its WygasaUtc time and the UzytkownikId, Nick and Rola
 * returned with it.
 */
using OblaRo.Domain.Enumy;

namespace OblaRo.Application.DTO;

public sealed record OdpowiedzLogowaniaDto(
    string Token,
    DateTime WygasaUtc,
    Guid UzytkownikId,
    string Nick,
    RolaUzytkownika Rola
);
