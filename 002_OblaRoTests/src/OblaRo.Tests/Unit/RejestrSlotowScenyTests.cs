/*
 * Tests that `RejestrSlotowSceny` gives each `UkladSceny` layout a fixed slot count, and that a
 * slot number is accepted only between 1 and that count.
 */
using OblaRo.Domain.Enumy;

namespace OblaRo.Tests.Unit;

public class RejestrSlotowScenyTests
{
    /// <summary>
    /// Counts range from 1 (`RayfieldSpotlight`) to 9 (`ScenePanorama`), and two layouts share 4.
    /// </summary>
    [Theory]
    [InlineData(UkladSceny.SceneStandard, 4)]
    [InlineData(UkladSceny.SceneHighDensity, 6)]
    [InlineData(UkladSceny.ScenePanorama, 9)]
    [InlineData(UkladSceny.SceneVersus, 4)]
    [InlineData(UkladSceny.SceneOrbit, 5)]
    [InlineData(UkladSceny.RayfieldSpotlight, 1)]
    public void PobierzLiczbeSlotow_ZwracaWartoscZeSpecyfikacji(UkladSceny uklad, int oczekiwanaLiczba)
    {
        Assert.Equal(oczekiwanaLiczba, RejestrSlotowSceny.PobierzLiczbeSlotow(uklad));
    }

    /// <summary>
    /// Cases sit on the bounds: `SceneStandard` has 4 slots, so 4 passes while 5, 0 and -1 fail.
    /// </summary>
    [Theory]
    [InlineData(UkladSceny.SceneStandard, 4, true)]
    [InlineData(UkladSceny.SceneStandard, 5, false)]
    [InlineData(UkladSceny.SceneStandard, 0, false)]
    [InlineData(UkladSceny.SceneStandard, -1, false)]
    [InlineData(UkladSceny.RayfieldSpotlight, 1, true)]
    [InlineData(UkladSceny.RayfieldSpotlight, 2, false)]
    [InlineData(UkladSceny.ScenePanorama, 9, true)]
    [InlineData(UkladSceny.ScenePanorama, 10, false)]
    public void CzyNumerSlotuJestPoprawny_PilnujeGranicUkladu(UkladSceny uklad, int numerSlotu, bool oczekiwanyWynik)
    {
        Assert.Equal(oczekiwanyWynik, RejestrSlotowSceny.CzyNumerSlotuJestPoprawny(uklad, numerSlotu));
    }
}
