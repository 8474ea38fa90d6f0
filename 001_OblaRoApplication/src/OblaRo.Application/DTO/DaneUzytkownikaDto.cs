/*
 * Immutable record carrying a Guid Id, a Nick string and a RolaUzytkownika value.
 */
using OblaRo.Domain.Enumy;

namespace OblaRo.Application.DTO;

public sealed record DaneUzytkownikaDto(Guid Id, string Nick, RolaUzytkownika Rola);
