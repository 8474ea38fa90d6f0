/*
 * Positional record exposing an event's id, Nazwa and StatusWydarzenia value.
 */
using OblaRo.Domain.Enumy;

namespace OblaRo.Application.DTO;

public sealed record WydarzenieDto(Guid Id, string Nazwa, StatusWydarzenia Status);
