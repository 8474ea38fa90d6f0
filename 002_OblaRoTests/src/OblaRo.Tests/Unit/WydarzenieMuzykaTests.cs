/*
 * Unit tests for the playback state on Wydarzenie: the track id, the start timestamp, the start
 * offset in ms, the playback state and the master volume. The tests pin down a position model.
 * While the track plays, the position is PozycjaStartowaMs plus the time elapsed since
 * CzasStartuUtc. Wstrzymaj folds the elapsed time into PozycjaStartowaMs and clears CzasStartuUtc.
 * Wznow stamps a fresh start time and leaves the offset as it is. The timing tests use real
 * Thread.Sleep and wide ranges, not a fake clock. Invalid input must throw
 * NieprawidlowyStanEncjiWyjatek.
 */
using OblaRo.Domain.Encje;
using OblaRo.Domain.Enumy;
using OblaRo.Domain.Wyjatki;
using Xunit;

namespace OblaRo.Tests.Unit
{
    public class WydarzenieMuzykaTests
    {
        [Fact]
        public void Utworz_MaDomyslnyStanMuzyki()
        {
            var wydarzenie = Wydarzenie.Utworz("Test");

            Assert.Null(wydarzenie.UtworId);
            Assert.Null(wydarzenie.CzasStartuUtc);
            Assert.Equal(0, wydarzenie.PozycjaStartowaMs);
            Assert.Equal(StanOdtwarzania.Zatrzymany, wydarzenie.StanOdtwarzania);
            // The default volume is compared exactly against the 0.9f literal, so a change to the
            // default in the entity must be made here too.
            Assert.Equal(0.9f, wydarzenie.GlosnoscMaster);
        }

        [Fact]
        public void OdtworzOd_UstawiaUtworPozycjeICzasStartu()
        {
            var wydarzenie = Wydarzenie.Utworz("Test");
            var utworId = Guid.NewGuid();
            var przed = DateTime.UtcNow;

            wydarzenie.OdtworzOd(utworId, 5000);

            Assert.Equal(utworId, wydarzenie.UtworId);
            Assert.Equal(5000, wydarzenie.PozycjaStartowaMs);
            Assert.Equal(StanOdtwarzania.Odtwarza, wydarzenie.StanOdtwarzania);
            Assert.NotNull(wydarzenie.CzasStartuUtc);
            // The start time must be taken at the moment of the call, not earlier. Comparing it
            // with przed is how the test checks this.
            Assert.True(wydarzenie.CzasStartuUtc >= przed);
        }

        [Fact]
        public void OdtworzOd_PustyUtworId_Rzuca()
        {
            var wydarzenie = Wydarzenie.Utworz("Test");

            Assert.Throws<NieprawidlowyStanEncjiWyjatek>(() =>
                wydarzenie.OdtworzOd(Guid.Empty, 0));
        }

        [Fact]
        public void OdtworzOd_UjemnaPozycja_Rzuca()
        {
            var wydarzenie = Wydarzenie.Utworz("Test");

            Assert.Throws<NieprawidlowyStanEncjiWyjatek>(() =>
                wydarzenie.OdtworzOd(Guid.NewGuid(), -1));
        }

        [Fact]
        public void Wstrzymaj_PrzeliczaPozycjeNaPodstawieUplynietegoCzasu()
        {
            var wydarzenie = Wydarzenie.Utworz("Test");
            wydarzenie.OdtworzOd(Guid.NewGuid(), 1000);

            // Playback starts at 1000 ms and sleeps about 200 ms, so the pause should land near
            // 1200. The lower bound of 1100 allows for timer granularity, and the upper bound of
            // 5000 allows for slow machines.
            Thread.Sleep(200);
            wydarzenie.Wstrzymaj();

            Assert.Equal(StanOdtwarzania.Wstrzymany, wydarzenie.StanOdtwarzania);
            Assert.Null(wydarzenie.CzasStartuUtc);
            Assert.InRange(wydarzenie.PozycjaStartowaMs, 1100, 5000);
        }

        [Fact]
        public void Wstrzymaj_GdyJuzWstrzymana_JestIdempotentneINieRuszaPozycji()
        {
            var wydarzenie = Wydarzenie.Utworz("Test");
            wydarzenie.OdtworzOd(Guid.NewGuid(), 1000);
            // A short sleep lets the first pause actually add some elapsed time to the offset.
            Thread.Sleep(50);
            wydarzenie.Wstrzymaj();
            var pozycjaPo1 = wydarzenie.PozycjaStartowaMs;

            // Drugie wywolanie na juz wstrzymanym nie zmienia niczego.
            wydarzenie.Wstrzymaj();

            // The position stays equal after the second call, which shows that pausing while
            // already paused adds no more time.
            Assert.Equal(pozycjaPo1, wydarzenie.PozycjaStartowaMs);
            Assert.Equal(StanOdtwarzania.Wstrzymany, wydarzenie.StanOdtwarzania);
        }

        [Fact]
        public void Wznow_KontynuujeOdZapisanejPozycji_ZegarSieZgadza()
        {
            var wydarzenie = Wydarzenie.Utworz("Test");
            wydarzenie.OdtworzOd(Guid.NewGuid(), 1000);

            Thread.Sleep(100);
            wydarzenie.Wstrzymaj();
            var pozycjaWstrzymaniu = wydarzenie.PozycjaStartowaMs;

            var przed = DateTime.UtcNow;
            wydarzenie.Wznow();

            Assert.Equal(StanOdtwarzania.Odtwarza, wydarzenie.StanOdtwarzania);
            // On resume the offset stays at the paused position and only the start stamp moves, so
            // the derived position carries on from where it stopped.
            Assert.Equal(pozycjaWstrzymaniu, wydarzenie.PozycjaStartowaMs);
            Assert.NotNull(wydarzenie.CzasStartuUtc);
            Assert.True(wydarzenie.CzasStartuUtc >= przed);
        }

        [Fact]
        public void Zatrzymaj_CzysciUtworICzasIZerujePozycje()
        {
            var wydarzenie = Wydarzenie.Utworz("Test");
            wydarzenie.OdtworzOd(Guid.NewGuid(), 1000);

            // Zatrzymaj is called while playing at an offset of 1000. Unlike a pause, it must also
            // clear the track and reset the offset to 0.
            wydarzenie.Zatrzymaj();

            Assert.Null(wydarzenie.UtworId);
            Assert.Null(wydarzenie.CzasStartuUtc);
            Assert.Equal(0, wydarzenie.PozycjaStartowaMs);
            Assert.Equal(StanOdtwarzania.Zatrzymany, wydarzenie.StanOdtwarzania);
        }

        /// <summary>
        /// The values 0 and 1 are the inclusive ends of the range, and 0.5 is the midpoint. All
        /// three must be accepted exactly as given.
        /// </summary>
        [Theory]
        [InlineData(0f)]
        [InlineData(1f)]
        [InlineData(0.5f)]
        public void UstawGlosnosc_WZakresie_Ustawia(float wartosc)
        {
            var wydarzenie = Wydarzenie.Utworz("Test");

            wydarzenie.UstawGlosnosc(wartosc);

            Assert.Equal(wartosc, wydarzenie.GlosnoscMaster);
        }

        /// <summary>
        /// The values sit 0.01 beyond each end of the range, plus one far negative, so the check is
        /// strict at both bounds.
        /// </summary>
        [Theory]
        [InlineData(-0.01f)]
        [InlineData(1.01f)]
        [InlineData(-5f)]
        public void UstawGlosnosc_PozaZakresem_Rzuca(float wartosc)
        {
            var wydarzenie = Wydarzenie.Utworz("Test");

            Assert.Throws<NieprawidlowyStanEncjiWyjatek>(() => wydarzenie.UstawGlosnosc(wartosc));
        }
    }
}
