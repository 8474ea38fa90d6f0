/*
 * Records each SignalR connection in the shared LicznikPolaczenSignalR singleton and lets only
 * callers in the Host role join the host group. Connecting registers the connection and
 * disconnecting removes it. A successful group join then marks that connection as host in the
 * counter.
 */
using Microsoft.AspNetCore.SignalR;
using OblaRo.Api.Monitoring;
using OblaRo.Domain.Enumy;

namespace OblaRo.Api.Hubs;

/// <summary>
/// Hub stanu imprezy: kazdy klient moze sie polaczyc (widz); do grupy hosta dolacza tylko zalogowany host.
/// </summary>
public sealed class StanImprezyHub : Hub
{
    public const string GrupaHosta = "host";

    private readonly LicznikPolaczenSignalR _licznik;
    private readonly ILogger<StanImprezyHub> _logger;

    public StanImprezyHub(LicznikPolaczenSignalR licznik, ILogger<StanImprezyHub> logger)
    {
        _licznik = licznik;
        _logger = logger;
    }

    public override Task OnConnectedAsync()
    {
        _licznik.Polaczono(Context.ConnectionId);
        return base.OnConnectedAsync();
    }

    public override Task OnDisconnectedAsync(Exception? exception)
    {
        _licznik.Rozlaczono(Context.ConnectionId);
        return base.OnDisconnectedAsync(exception);
    }

    public async Task DolaczDoGrupyHosta()
    {
        // Comparing with true also rejects connections with no user at all, where the
        // null-conditional yields null instead of false.
        if (Context.User?.IsInRole(nameof(RolaUzytkownika.Host)) != true)
        {
            _logger.LogInformation("Odrzucono dolaczenie polaczenia {IdPolaczenia} do grupy hosta -- brak roli Host.", Context.ConnectionId);
            throw new HubException("Do grupy hosta moze dolaczyc tylko zalogowany host.");
        }

        await Groups.AddToGroupAsync(Context.ConnectionId, GrupaHosta);
        // This runs only after the group add succeeds, so a failed add leaves the connection
        // counted as a plain viewer.
        _licznik.DolaczylDoGrupyHosta(Context.ConnectionId);
    }
}
