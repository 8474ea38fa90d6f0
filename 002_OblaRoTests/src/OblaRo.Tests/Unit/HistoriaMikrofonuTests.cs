/*
 * Unit tests for `HistoriaMikrofonu`. They check that `Rozpocznij` copies its arguments into the
 * record, leaves the actual end empty and sets the planned end to the start time plus the given
 * seconds. They check that it rejects empty ids and non-positive durations with
 * `NieprawidlowyStanEncjiWyjatek`. They also check that `Zakoncz` records the actual end only on
 * its first call.
 */
using OblaRo.Domain.Encje;
using OblaRo.Domain.Wyjatki;

namespace OblaRo.Tests.Unit;

public class HistoriaMikrofonuTests
{
    [Fact]
    public void Rozpocznij_UstawiaStartIKoniecPlanowanyZCzasuSekundy()
    {
        var wydarzenieId = Guid.NewGuid();
        var uczestnikId = Guid.NewGuid();
        // The start time is taken inside `Rozpocznij`, so the test can only bound it from below
        // with a timestamp read just before the call.
        var przed = DateTime.UtcNow;

        var historia = HistoriaMikrofonu.Rozpocznij(wydarzenieId, uczestnikId, 5, "MarekHost");

        Assert.Equal(wydarzenieId, historia.WydarzenieId);
        Assert.Equal(uczestnikId, historia.UczestnikOczekujacyId);
        Assert.Equal(5, historia.CzasSekundy);
        Assert.Equal("MarekHost", historia.PrzyznalHostNick);
        Assert.Null(historia.KoniecFaktycznyUtc);
        Assert.True(historia.StartUtc >= przed);
        // With 5 seconds, the planned end must be exactly 5 seconds after `StartUtc`, whatever
        // that start turned out to be.
        Assert.Equal(historia.StartUtc.AddSeconds(5), historia.KoniecPlanowanyUtc);
    }

    [Fact]
    public void Rozpocznij_PustyWydarzenieId_Rzuca()
    {
        Assert.Throws<NieprawidlowyStanEncjiWyjatek>(
            () => HistoriaMikrofonu.Rozpocznij(Guid.Empty, Guid.NewGuid(), 5, "Host"));
    }

    [Fact]
    public void Rozpocznij_PustyUczestnikId_Rzuca()
    {
        Assert.Throws<NieprawidlowyStanEncjiWyjatek>(
            () => HistoriaMikrofonu.Rozpocznij(Guid.NewGuid(), Guid.Empty, 5, "Host"));
    }

    /// <summary>
    /// Zero is included, so a duration must be strictly positive, not merely non-negative.
    /// </summary>
    [Theory]
    [InlineData(0)]
    [InlineData(-5)]
    public void Rozpocznij_NiedodatniCzas_Rzuca(int czasSekundy)
    {
        Assert.Throws<NieprawidlowyStanEncjiWyjatek>(
            () => HistoriaMikrofonu.Rozpocznij(Guid.NewGuid(), Guid.NewGuid(), czasSekundy, "Host"));
    }

    [Fact]
    public void Zakoncz_UstawiaKoniecFaktyczny()
    {
        var historia = HistoriaMikrofonu.Rozpocznij(Guid.NewGuid(), Guid.NewGuid(), 5, "Host");

        historia.Zakoncz();

        Assert.NotNull(historia.KoniecFaktycznyUtc);
    }

    [Fact]
    public void Zakoncz_WywolaneDwaRazy_NieZmieniaDrugiegoRazu()
    {
        var historia = HistoriaMikrofonu.Rozpocznij(Guid.NewGuid(), Guid.NewGuid(), 5, "Host");
        historia.Zakoncz();
        var pierwszyKoniec = historia.KoniecFaktycznyUtc;

        // The pause lets the clock move on, so a second call that overwrote the end would likely
        // leave a different timestamp.
        Thread.Sleep(20);
        historia.Zakoncz();

        Assert.Equal(pierwszyKoniec, historia.KoniecFaktycznyUtc);
    }
}
