/*
 * Immutable record of a scene layout and a list of slots; record equality compares the list by
 * reference, not by contents.
 */
using OblaRo.Domain.Enumy;

namespace OblaRo.Application.DTO;

public sealed record StanScenyDto(UkladSceny Uklad, List<SlotScenyDto> Sloty);
