/*
 * Unsealed record, so it can be derived from, nesting StanMuzykiDto and StanMikrofonuDto beside
 * the live flag, name, layout and slots.
 */
using OblaRo.Domain.Enumy;

namespace OblaRo.Application.DTO;

public record StatusWydarzeniaDto(
    bool Live,
    string Nazwa,
    UkladSceny UkladSceny,
    List<SlotScenyDto> Sloty,
    StanMuzykiDto Muzyka,
    StanMikrofonuDto Mikrofon);
