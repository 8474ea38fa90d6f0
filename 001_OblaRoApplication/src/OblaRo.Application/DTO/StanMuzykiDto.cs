/*
 * Immutable record of optional track fields, a UTC start time, a millisecond start position, a
 * playback state and a float master volume.
 */
using OblaRo.Domain.Enumy;

namespace OblaRo.Application.DTO;

public sealed record StanMuzykiDto(
    Guid? UtworId,
    string? Tytul,
    string? Wykonawca,
    string? Url,
    DateTime? CzasStartuUtc,
    int PozycjaStartowaMs,
    StanOdtwarzania Stan,
    float GlosnoscMaster);
