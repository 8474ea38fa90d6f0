/*
 * Immutable record combining a StatusUczestnikaOczekujacego value, an active-microphone flag and
 * an optional UTC end time.
 */
using OblaRo.Domain.Enumy;

namespace OblaRo.Application.DTO;

public sealed record StatusUczestnikaDto(StatusUczestnikaOczekujacego Status, bool MikrofonAktywny, DateTime? MikrofonKoniecUtc);
