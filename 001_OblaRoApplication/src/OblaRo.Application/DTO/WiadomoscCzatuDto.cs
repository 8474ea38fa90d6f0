/*
 * Positional record holding a chat message's id, Nick, Tresc and WyslanoUtc.
 */
namespace OblaRo.Application.DTO;

public sealed record WiadomoscCzatuDto(Guid Id, string Nick, string Tresc, DateTime WyslanoUtc);
