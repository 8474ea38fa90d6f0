/*
 * Declares one async, cancellable broadcast hook that takes a StanMikrofonuDto.
 */
using OblaRo.Application.DTO;

namespace OblaRo.Application.Interfejsy;

public interface IRozgloszenieZdarzenImprezy
{
    Task MikrofonOdebranyAsync(StanMikrofonuDto stan, CancellationToken token = default);
}
