/*
 * Declares SlotSceny storage: lookup by slot number or by participant within one event, lists of
 * occupied slots, and a synchronous add.
 */
using OblaRo.Application.DTO;
using OblaRo.Domain.Encje;

namespace OblaRo.Application.Interfejsy;

public interface IRepozytoriumSceny
{
    Task<SlotSceny?> ZnajdzPoNumerzeAsync(Guid wydarzenieId, int numerSlotu, CancellationToken token = default);
    Task<SlotSceny?> ZnajdzPoUczestnikuAsync(Guid wydarzenieId, Guid uczestnikOczekujacyId, CancellationToken token = default);
    Task<List<SlotSceny>> PobierzZajeteDlaWydarzeniaAsync(Guid wydarzenieId, CancellationToken token = default);
    /// <summary>
    /// Returns SlotScenyDto rather than SlotSceny entities, which is why this interface imports the
    /// DTO namespace.
    /// </summary>
    Task<List<SlotScenyDto>> PobierzZajeteZNickamiAsync(Guid wydarzenieId, CancellationToken token = default);
    void Dodaj(SlotSceny slot);
}
