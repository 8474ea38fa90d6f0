/*
 * Calls HostDiagnosticsController.Pobierz directly with a LicznikPolaczenSignalR that the test has
 * prepared. It serialises the returned OkObjectResult value to JSON and reads
 * polaczeniaSignalR.widzowie and polaczeniaSignalR.host from it. The first test registers three
 * connections and puts one of them in the host group; the second uses an empty counter and expects
 * zeros.
 */
using Microsoft.AspNetCore.Mvc;
using OblaRo.Api.Controllers;
using OblaRo.Api.Monitoring;
using System.Text.Json;

namespace OblaRo.Tests.Unit;

public class HostDiagnosticsControllerTests
{
    [Fact]
    public void Pobierz_ZwracaAktualneLicznikiZLicznikaPolaczenSignalR()
    {
        LicznikPolaczenSignalR licznik = new();
        licznik.Polaczono("widz-1");
        licznik.Polaczono("widz-2");
        licznik.Polaczono("host-1");
        licznik.DolaczylDoGrupyHosta("host-1");

        var controller = new HostDiagnosticsController(licznik);

        var wynik = Assert.IsAssignableFrom<OkObjectResult>(controller.Pobierz());

        // Serialising and then re-parsing lets the test read the result value by its JSON property
        // names without knowing its type.
        var json = JsonDocument.Parse(JsonSerializer.Serialize(wynik.Value));
        int widzowie = json.RootElement
            .GetProperty("polaczeniaSignalR")
            .GetProperty("widzowie")
            .GetInt32();
        int host = json.RootElement
            .GetProperty("polaczeniaSignalR")
            .GetProperty("host")
            .GetInt32();

        // Three connections, one of which joined the host group, still give widzowie 3, so the
        // viewer figure also counts host connections.
        Assert.Equal(3, widzowie);
        Assert.Equal(1, host);
    }

    [Fact]
    public void Pobierz_BezZadnychPolaczen_ZwracaZera()
    {
        LicznikPolaczenSignalR licznik = new();

        var controller = new HostDiagnosticsController(licznik);

        var wynik = Assert.IsAssignableFrom<OkObjectResult>(controller.Pobierz());

        var json = JsonDocument.Parse(JsonSerializer.Serialize(wynik.Value));
        int widzowie = json.RootElement
            .GetProperty("polaczeniaSignalR")
            .GetProperty("widzowie")
            .GetInt32();
        int host = json.RootElement
            .GetProperty("polaczeniaSignalR")
            .GetProperty("host")
            .GetInt32();

        Assert.Equal(0, widzowie);
        Assert.Equal(0, host);
    }
}
