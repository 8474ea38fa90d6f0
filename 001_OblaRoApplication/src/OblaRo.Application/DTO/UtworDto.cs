/*
 * Positional record holding a Utwor's id, Tytul, Wykonawca, Url and int CzasTrwaniaMs.
 */
namespace OblaRo.Application.DTO;

public sealed record UtworDto(Guid Id, string Tytul, string Wykonawca, string Url, int CzasTrwaniaMs);
