/*
 * Exercises LicznikPolaczenSignalR through calls keyed by connection id: Polaczono adds a
 * connection, DolaczylDoGrupyHosta marks one as host and Rozlaczono removes it. The three Liczba
 * properties are read afterwards. The tests fix two rules: joining the host group twice counts
 * once, and removing an unknown id leaves the counts unchanged.
 */
using OblaRo.Api.Monitoring;

namespace OblaRo.Tests.Unit;

public class LicznikPolaczenSignalRTests
{
    [Fact]
    public void Polaczono_ZwiekszaLiczbeOgolemIWidzow()
    {
        LicznikPolaczenSignalR licznik = new();

        licznik.Polaczono("polaczenie-1");
        licznik.Polaczono("polaczenie-2");

        Assert.Equal(2, licznik.LiczbaPolaczenOgolem);
        Assert.Equal(2, licznik.LiczbaPolaczenWidzowie);
        Assert.Equal(0, licznik.LiczbaPolaczenHost);
    }

    [Fact]
    public void DolaczylDoGrupyHosta_ZwiekszaTylkoLicznikHosta()
    {
        LicznikPolaczenSignalR licznik = new();
        licznik.Polaczono("polaczenie-1");

        licznik.DolaczylDoGrupyHosta("polaczenie-1");

        // Joining the host group does not add a new connection, so the overall count stays at 1.
        Assert.Equal(1, licznik.LiczbaPolaczenOgolem);
        Assert.Equal(1, licznik.LiczbaPolaczenHost);
    }

    [Fact]
    public void DolaczylDoGrupyHosta_WywolanyDwukrotnieDlaTegoSamegoPolaczenia_NieZawyzaLicznika()
    {
        LicznikPolaczenSignalR licznik = new();
        licznik.Polaczono("polaczenie-1");

        licznik.DolaczylDoGrupyHosta("polaczenie-1");
        licznik.DolaczylDoGrupyHosta("polaczenie-1");

        Assert.Equal(1, licznik.LiczbaPolaczenHost);
    }

    [Fact]
    public void Rozlaczono_UsuwaPolaczenieZeWszystkichLicznikow()
    {
        LicznikPolaczenSignalR licznik = new();
        licznik.Polaczono("polaczenie-1");
        licznik.DolaczylDoGrupyHosta("polaczenie-1");
        licznik.Polaczono("polaczenie-2");

        // Disconnecting the host connection also removes it from the host count, so 2 overall
        // become 1 and a host count of 1 becomes 0.
        licznik.Rozlaczono("polaczenie-1");

        Assert.Equal(1, licznik.LiczbaPolaczenOgolem);
        Assert.Equal(1, licznik.LiczbaPolaczenWidzowie);
        Assert.Equal(0, licznik.LiczbaPolaczenHost);
    }

    [Fact]
    public void Rozlaczono_DlaNieznanegoPolaczenia_NicNieRobi()
    {
        LicznikPolaczenSignalR licznik = new();
        licznik.Polaczono("polaczenie-1");

        licznik.Rozlaczono("polaczenie-nieistniejace");

        Assert.Equal(1, licznik.LiczbaPolaczenOgolem);
    }
}
