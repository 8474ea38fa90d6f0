/*
 * Same shape as WiadomoscCzatuDto, plus a UczestnikCzatuId Guid.
 */
namespace OblaRo.Application.DTO;

public sealed record WiadomoscCzatuHostaDto(Guid Id, string Nick, string Tresc, DateTime WyslanoUtc, Guid UczestnikCzatuId);
