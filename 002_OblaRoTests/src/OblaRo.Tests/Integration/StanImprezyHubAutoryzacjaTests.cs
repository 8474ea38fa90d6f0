/*
 * Connects a real SignalR client, without signing in, to the in-process test server at
 * /hub/impreza. It invokes the hub method DolaczDoGrupyHosta and expects the call to be rejected
 * with a HubException while the connection itself stays in the Connected state. Before the server
 * is built, the factory swaps the database for an in-memory store.
 */
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.TestHost;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using OblaRo.Infrastructure.BazaDanych;

namespace OblaRo.Tests.Integration;

public class StanImprezyHubAutoryzacjaTests : IClassFixture<WebApplicationFactory<Program>>
{
    private readonly WebApplicationFactory<Program> _fabryka;

    public StanImprezyHubAutoryzacjaTests(WebApplicationFactory<Program> fabryka)
    {
        _fabryka = fabryka.WithWebHostBuilder(builder =>
        {
            builder.UseEnvironment("Testing");

            builder.ConfigureServices(services =>
            {
                ServiceDescriptor? opcjeBazy = services.SingleOrDefault(s =>
                    s.ServiceType == typeof(DbContextOptions<KontekstBazyDanych>));
                if (opcjeBazy is not null)
                {
                    services.Remove(opcjeBazy);
                }

                services.AddDbContext<KontekstBazyDanych>(opcje =>
                    opcje.UseInMemoryDatabase("StanImprezyHubAutoryzacjaTests"));
            });
        });
    }

    [Fact]
    public async Task DolaczDoGrupyHosta_BezZalogowania_OdrzucaWywolanieNieRozlaczajacPolaczenia()
    {
        // Reading Server builds and starts the host. Its handler routes the client's HTTP requests
        // in memory instead of over a socket.
        TestServer serwer = _fabryka.Server;

        await using HubConnection polaczenie = new HubConnectionBuilder()
            .WithUrl("http://localhost/hub/impreza", opcje =>
            {
                opcje.HttpMessageHandlerFactory = _ => serwer.CreateHandler();
                // Long polling runs over plain HTTP requests, which the test handler can serve;
                // WebSockets would not go through HttpMessageHandlerFactory.
                opcje.Transports = Microsoft.AspNetCore.Http.Connections.HttpTransportType.LongPolling;
            })
            .Build();

        await polaczenie.StartAsync();

        // InvokeAsync waits for the server's completion message, and an error result from the hub
        // surfaces on the client as a HubException.
        HubException wyjatek = await Assert.ThrowsAsync<HubException>(
            () => polaczenie.InvokeAsync("DolaczDoGrupyHosta"));

        Assert.NotNull(wyjatek);
        /* Połączenie SignalR pozostaje otwarte mimo odrzuconego wywołania. */
        Assert.Equal(HubConnectionState.Connected, polaczenie.State);

        await polaczenie.StopAsync();
    }
}
