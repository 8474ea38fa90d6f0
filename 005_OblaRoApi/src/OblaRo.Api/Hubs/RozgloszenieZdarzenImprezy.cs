/*
 * Pushes microphone-taken events to every client of StanImprezyHub through the hub context, so
 * services outside a hub invocation can broadcast.
 */
using Microsoft.AspNetCore.SignalR;
using OblaRo.Application.DTO;
using OblaRo.Application.Interfejsy;

namespace OblaRo.Api.Hubs;

/// <summary>Rozsyla zdarzenia imprezy do wszystkich klientow huba <see cref="StanImprezyHub"/>.</summary>
public sealed class RozgloszenieZdarzenImprezy : IRozgloszenieZdarzenImprezy
{
    private readonly IHubContext<StanImprezyHub> _hub;

    public RozgloszenieZdarzenImprezy(IHubContext<StanImprezyHub> hub) => _hub = hub;

    /// <summary>
    /// Clients must subscribe to the "MikrofonOdebrany" method name, or they receive nothing.
    /// </summary>
    public Task MikrofonOdebranyAsync(StanMikrofonuDto stan, CancellationToken token = default)
        => _hub.Clients.All.SendAsync("MikrofonOdebrany", stan, token);
}
