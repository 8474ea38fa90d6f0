/*
 * Immutable record for one ordered entry: its Guid Id, an int Kolejnosc, a UtworDto and the
 * CzyAktualnieGrana flag.
 */
using OblaRo.Domain.Enumy;

namespace OblaRo.Application.DTO;

public sealed record PozycjaPlaylistyDto(
    Guid Id,
    int Kolejnosc,
    UtworDto Utwor,
    bool CzyAktualnieGrana
);
