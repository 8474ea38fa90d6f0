/*
 * Positional record holding a waiting participant's id, Nick, LiveKitIdentity, DolaczylUtc and
 * status.
 */
using OblaRo.Domain.Enumy;

namespace OblaRo.Application.DTO;

public sealed record UczestnikOczekujacyDto(Guid Id, string Nick, string LiveKitIdentity, DateTime DolaczylUtc, StatusUczestnikaOczekujacego Status);
