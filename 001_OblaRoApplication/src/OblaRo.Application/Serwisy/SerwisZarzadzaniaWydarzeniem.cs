/*
 * Creates events and moves them between Live and Offline. Each operation gets or builds a
 * Wydarzenie, applies one domain transition, saves once through the unit of work, logs, and
 * returns a WydarzenieDto built by DoDto. Only creation turns a WyjatekDomenowy into a failed
 * result. PrzejdzNaLive and PrzejdzNaOffline run without a catch, so anything they throw
 * propagates to the caller and nothing is saved. A missing id on start or stop gives a failed
 * result, not an exception.
 */
using Microsoft.Extensions.Logging;
using OblaRo.Application.DTO;
using OblaRo.Application.Interfejsy;
using OblaRo.Application.Komendy;
using OblaRo.Domain.Encje;
using OblaRo.Domain.Wyjatki;

namespace OblaRo.Application.Serwisy;

public sealed class SerwisZarzadzaniaWydarzeniem : ISerwisZarzadzaniaWydarzeniem
{
    private readonly IRepozytoriumWydarzen _repozytoriumWydarzen;
    private readonly IJednostkaPracy _jednostkaPracy;
    private readonly ILogger<SerwisZarzadzaniaWydarzeniem> _logger;

    public SerwisZarzadzaniaWydarzeniem(
        IRepozytoriumWydarzen repozytoriumWydarzen,
        IJednostkaPracy jednostkaPracy,
        ILogger<SerwisZarzadzaniaWydarzeniem> logger)
    {
        _repozytoriumWydarzen = repozytoriumWydarzen;
        _jednostkaPracy = jednostkaPracy;
        _logger = logger;
    }

    public async Task<WynikOperacji<WydarzenieDto>> UtworzAsync(UtworzWydarzenieKomenda komenda, CancellationToken token = default)
    {
        Wydarzenie wydarzenie;
        // Validation errors from Wydarzenie.Utworz, such as a rejected name, become a failure with
        // the exception message; in that case nothing is added or saved.
        try
        {
            wydarzenie = Wydarzenie.Utworz(komenda.Nazwa);
        }
        catch (WyjatekDomenowy ex)
        {
            return WynikOperacji<WydarzenieDto>.Niepowodzenie(ex.Message);
        }

        // The entity is registered and then saved, and the log line comes after the save, so it
        // records only persisted events.
        _repozytoriumWydarzen.Dodaj(wydarzenie);
        await _jednostkaPracy.ZapiszZmianyAsync(token);
        _logger.LogInformation("Utworzono wydarzenie {WydarzenieId} ({Nazwa}).", wydarzenie.Id, wydarzenie.Nazwa);

        return WynikOperacji<WydarzenieDto>.Ok(DoDto(wydarzenie));
    }

    public async Task<WynikOperacji<WydarzenieDto>> StartujAsync(Guid wydarzenieId, CancellationToken token = default)
    {
        Wydarzenie? wydarzenie = await _repozytoriumWydarzen.ZnajdzPoIdAsync(wydarzenieId, token);
        if (wydarzenie is null)
        {
            return WynikOperacji<WydarzenieDto>.Niepowodzenie("Nie znaleziono wydarzenia o podanym identyfikatorze.");
        }

        // The transition and the save happen in one call, so a successful result reflects the
        // stored status.
        wydarzenie.PrzejdzNaLive();
        await _jednostkaPracy.ZapiszZmianyAsync(token);
        _logger.LogInformation("Wydarzenie {WydarzenieId} przeszlo na Live.", wydarzenie.Id);

        return WynikOperacji<WydarzenieDto>.Ok(DoDto(wydarzenie));
    }

    public async Task<WynikOperacji<WydarzenieDto>> ZatrzymajAsync(Guid wydarzenieId, CancellationToken token = default)
    {
        Wydarzenie? wydarzenie = await _repozytoriumWydarzen.ZnajdzPoIdAsync(wydarzenieId, token);
        if (wydarzenie is null)
        {
            return WynikOperacji<WydarzenieDto>.Niepowodzenie("Nie znaleziono wydarzenia o podanym identyfikatorze.");
        }

        // Stopping changes only the status. SerwisWydarzen reads the latest event regardless of
        // status, so its state stays visible after going Offline.
        wydarzenie.PrzejdzNaOffline();
        await _jednostkaPracy.ZapiszZmianyAsync(token);
        _logger.LogInformation("Wydarzenie {WydarzenieId} przeszlo na Offline.", wydarzenie.Id);

        return WynikOperacji<WydarzenieDto>.Ok(DoDto(wydarzenie));
    }

    /// <summary>
    /// Maps only the id, name and status; layout, slots and media state are not part of this DTO.
    /// </summary>
    private static WydarzenieDto DoDto(Wydarzenie wydarzenie) =>
        new(wydarzenie.Id, wydarzenie.Nazwa, wydarzenie.Status);
}
