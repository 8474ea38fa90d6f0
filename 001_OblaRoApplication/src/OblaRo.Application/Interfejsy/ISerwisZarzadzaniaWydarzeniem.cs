/*
 * Event management contract: create from a command, and start or stop by event id, each returning
 * the resulting WydarzenieDto inside WynikOperacji.
 */
using OblaRo.Application.DTO;
using OblaRo.Application.Komendy;

namespace OblaRo.Application.Interfejsy;

public interface ISerwisZarzadzaniaWydarzeniem
{
    Task<WynikOperacji<WydarzenieDto>> UtworzAsync(UtworzWydarzenieKomenda komenda, CancellationToken token = default);
    Task<WynikOperacji<WydarzenieDto>> StartujAsync(Guid wydarzenieId, CancellationToken token = default);
    Task<WynikOperacji<WydarzenieDto>> ZatrzymajAsync(Guid wydarzenieId, CancellationToken token = default);
}
