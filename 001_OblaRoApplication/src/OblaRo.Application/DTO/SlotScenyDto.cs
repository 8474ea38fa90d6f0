/*
 * Immutable record pairing a slot number with a nick; value equality compares both fields.
 */
namespace OblaRo.Application.DTO;

public sealed record SlotScenyDto(int NumerSlotu, string Nick);
