/*
 * Returns the current event status directly, without a WynikOperacji wrapper.
 */
using OblaRo.Application.DTO;

namespace OblaRo.Application.Interfejsy;

public interface ISerwisWydarzen
{
    Task<StatusWydarzeniaDto> PobierzBiezacyStatusAsync(CancellationToken token = default);
}
