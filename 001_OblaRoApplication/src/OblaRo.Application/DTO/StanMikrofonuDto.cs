/*
 * Immutable record whose slot number, nick and UTC end time may each be null independently.
 */
namespace OblaRo.Application.DTO;

public sealed record StanMikrofonuDto(int? NumerSlotu, string? Nick, DateTime? KoniecUtc);
