using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using OblaRo.Application.Interfejsy;

namespace OblaRo.Infrastructure.Audio;

/// <summary>
/// Serwis w tle reagujący na wygaśnięcie mikrofonu: cyklicznie (<see cref="OdstepSprawdzania"/>)
/// pyta `ISerwisMikrofonu.SprawdzIOdbierzWygasleAsync` i jeśli znalazł wygasły wpis --
/// rozsyła `MikrofonOdebranyAsync` z jego stanem. Każda iteracja tworzy własny zakres DI
/// (`IServiceScopeFactory`), bo serwis w tle jest singletonem.
/// </summary>
public sealed class SerwisTimeraMikrofonu : BackgroundService
{
    // Rozdzielczość sekundowa `AktywnyMikrofonKoniecUtc` -- sprawdzenie raz na sekundę wystarcza.
    private static readonly TimeSpan OdstepSprawdzania = TimeSpan.FromSeconds(1);

    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IRozgloszenieZdarzenImprezy _rozgloszenieZdarzen;
    private readonly ILogger<SerwisTimeraMikrofonu> _logger;

    public SerwisTimeraMikrofonu(
        IServiceScopeFactory scopeFactory,
        IRozgloszenieZdarzenImprezy rozgloszenieZdarzen,
        ILogger<SerwisTimeraMikrofonu> logger)
    {
        _scopeFactory = scopeFactory;
        _rozgloszenieZdarzen = rozgloszenieZdarzen;
        _logger = logger;
    }

    /// <inheritdoc />
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogInformation(
            "SerwisTimeraMikrofonu wystartowal -- sprawdzanie wygasniecia co {Odstep}.", OdstepSprawdzania);

        // PeriodicTimer buffers at most one tick, so a check longer than one second skips ticks
        // instead of stacking them; checks never overlap.
        var timer = new PeriodicTimer(OdstepSprawdzania);
        try
        {
            // Zatrzymanie aplikacji konczy oczekiwanie na kolejny takt; `finally` zwalnia timer.
            while (await timer.WaitForNextTickAsync(stoppingToken))
            {
                // An OperationCanceledException not caused by stoppingToken, such as a timeout
                // inside the check, lands in the general catch and is logged as a failure.
                try
                {
                    await SprawdzITikAsync(stoppingToken);
                }
                catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
                {
                    break; // normalne zatrzymanie serwisu w trakcie trwajacego sprawdzenia
                }
                catch (Exception wyjatek)
                {
                    // Blad pojedynczej iteracji nie przewraca serwisu -- zapis do logu i kolejna proba.
                    _logger.LogError(wyjatek,
                        "Blad podczas sprawdzania wygasniecia mikrofonu -- kolejna proba za {Odstep}.", OdstepSprawdzania);
                }
            }

            _logger.LogInformation("SerwisTimeraMikrofonu zatrzymany.");
        }
        finally
        {
            timer.Dispose();
        }
    }

    private async Task SprawdzITikAsync(CancellationToken token)
    {
        // A fresh scope per check, disposed at the end, keeps scoped services from living as long
        // as this singleton.
        using var zakres = _scopeFactory.CreateScope();
        var usluga = zakres.ServiceProvider.GetRequiredService<ISerwisMikrofonu>();

        var wygasle = await usluga.SprawdzIOdbierzWygasleAsync(token);
        // Null means nothing has expired, so nothing is broadcast on this tick.
        if (wygasle is not null)
        {
            await _rozgloszenieZdarzen.MikrofonOdebranyAsync(wygasle, token);
        }
    }
}
